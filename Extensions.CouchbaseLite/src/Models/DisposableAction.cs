/*
 * Runs a supplied callback whenever Dispose is called, so a using block can scope it.
 */
using System;

namespace Extensions.CouchbaseLite.Models;

internal class DisposableAction : IDisposable
{
    private readonly Action _action;
    
    public DisposableAction(Action onDispose) => _action = onDispose;
    
    public void Dispose() => _action.Invoke();
}

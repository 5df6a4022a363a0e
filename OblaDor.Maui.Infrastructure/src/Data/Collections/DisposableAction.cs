/*
 * Runs the supplied action when Dispose is called, such as on leaving a using block.
 */
using System;

namespace OblaDor.Maui.Infrastructure.Data.Collections;

public class DisposableAction : IDisposable
{
    private readonly Action _action;

    public DisposableAction(Action onDispose)
    {
        _action = onDispose;
    }

    public void Dispose()
    {
        // Each repeated Dispose call runs the action again.
        _action.Invoke();
    }
}

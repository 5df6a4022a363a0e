/*
 * Observable base view model; Dispose does nothing unless a subclass overrides it.
 */
#region

using CommunityToolkit.Mvvm.ComponentModel;
using System;

#endregion


namespace OblaDor.Maui.ViewModels;

public class BaseViewModel : ObservableObject, IDisposable
{
    public virtual void Dispose()
    {
    }
}

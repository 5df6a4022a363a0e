/*
 * Defines the event signature and arguments that carry a pending navigation route for a deep link
 * that arrived needing authentication.
 */
using System;
using OblaDor.Maui.Application.Common;

namespace OblaDor.Maui.Application.Common;

public delegate void DeepLinkArrivedRequiringAuthenticationEvent(DeepLinkArrivedRequiringAuthenticationEventArgs args);

public class DeepLinkArrivedRequiringAuthenticationEventArgs : EventArgs
{
    public NavigationRoute PendingNavigationRoute { get; }

    public DeepLinkArrivedRequiringAuthenticationEventArgs(
        NavigationRoute pendingNavigationRoute)
    {
        PendingNavigationRoute = pendingNavigationRoute;
    }
}

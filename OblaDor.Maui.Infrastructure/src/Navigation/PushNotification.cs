/*
 * MediatR notification that carries a navigation route to any handlers registered for it.
 */
using OblaDor.Maui.Application.Common;
using MediatR;

namespace OblaDor.Maui.Infrastructure.Navigation;

public class PushNotification : INotification
{
    public NavigationRoute NavigationRoute { get; }

    public PushNotification(NavigationRoute navigationRoute)
    {
        NavigationRoute = navigationRoute;
    }
}

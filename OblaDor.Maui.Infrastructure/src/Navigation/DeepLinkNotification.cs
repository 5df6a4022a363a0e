/*
 * A MediatR notification that carries one navigation route, set in the constructor and read-only
 * afterwards.
 */
using OblaDor.Maui.Application.Common;
using MediatR;

namespace OblaDor.Maui.Infrastructure.Navigation
{
    public class DeepLinkNotification : INotification
    {
        public NavigationRoute NavigationRoute { get; }

        public DeepLinkNotification(NavigationRoute navigationRoute)
        {
            NavigationRoute = navigationRoute;
        }
    }
}

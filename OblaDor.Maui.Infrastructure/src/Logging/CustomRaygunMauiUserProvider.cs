/*
 * Holds the current Raygun user behind a lock and publishes a RaygunUserChanged event carrying
 * each newly set user, including null.
 */
using Raygun4Maui;
using Raygun4Maui.AppEvents;
using Mindscape.Raygun4Net;


namespace OblaDor.Maui.Infrastructure.Logging;
public class CustomRaygunMauiUserProvider : IRaygunMauiUserProvider
{
    private RaygunIdentifierMessage? _current;
    private readonly object _lock = new();

    public CustomRaygunMauiUserProvider()
    {
    }

    public RaygunIdentifierMessage? GetUser()
    {
        lock (_lock)
        {
            return _current;
        }
    }
    public void SetUser(RaygunIdentifierMessage? message)
    {
        lock (_lock)
        {
            _current = message;
            // Publishing inside the lock keeps the order of publish calls matching the order of
            // assignments when threads race.
            RaygunAppEventPublisher.Publish(new RaygunUserChanged
            {
                User = message
            });

        }
    }
}

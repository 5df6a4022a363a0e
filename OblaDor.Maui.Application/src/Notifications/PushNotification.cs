/*
 * MediatR notification that carries a push message's launch URL string and its extra data
 * dictionary. Both may be null and are set only through the constructor.
 */
using MediatR;

namespace OblaDor.Maui.Application.Notifications;

public class PushNotification : INotification
{
    public string? LaunchUrlString { get; }
    public IDictionary<string, object>? AdditionalData { get; }

    public PushNotification(string? launchUrlString, IDictionary<string, object>? additionalData)
    {
        LaunchUrlString = launchUrlString;
        AdditionalData = additionalData;
    }
}

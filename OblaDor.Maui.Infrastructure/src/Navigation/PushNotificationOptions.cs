/*
 * Settings for OneSignal push notifications: an app id, empty by default, and two log levels.
 */
using OneSignalSDK.DotNet;
using OneSignalSDK.DotNet.Core.Debug;

namespace OblaDor.Maui.Infrastructure.Navigation;

public class PushNotificationOptions
{
    public string AppId { get; set; } = string.Empty;
    public LogLevel LogLevel { get; set; }
    public LogLevel AlertLevel { get; set; }
}

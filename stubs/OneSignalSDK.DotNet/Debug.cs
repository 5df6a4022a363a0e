// Stand-in for the OneSignalSDK.DotNet package (not served here); written from the app's calls
// (OneSignal.Debug.LogLevel/AlertLevel set from PushNotificationOptions, bound from configuration by name).
namespace OneSignalSDK.DotNet.Core.Debug;

public enum LogLevel
{
    NONE,
    FATAL,
    ERROR,
    WARN,
    INFO,
    DEBUG,
    VERBOSE,
}

/// <summary>The SDK's own log settings; only kept.</summary>
public class DebugManager
{
    public LogLevel LogLevel { get; set; }
    public LogLevel AlertLevel { get; set; }
}

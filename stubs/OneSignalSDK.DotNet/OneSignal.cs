// Stand-in for the OneSignalSDK.DotNet package (not served here); written from the app's calls in
// OblaDor.Maui/src/Extensions/ServiceCollectionExtensions.cs and OblaDor.Maui/src/Handlers/UserChangedNotificationHandler.cs.
// It records what it is given and writes one line per call through System.Diagnostics.Trace (category "OneSignal").
using OneSignalSDK.DotNet.Core.Debug;
using OneSignalSDK.DotNet.Core.Notifications;
using OneSignalSDK.DotNet.Core.User;

namespace OneSignalSDK.DotNet;

public static class OneSignal
{
    static OneSignal() => Reset();

    public static DebugManager Debug { get; private set; } = null!;

    /// <summary>Typed as the concrete manager so a test or host can call <see cref="NotificationsManager.RaiseClicked(string, IDictionary{string, object}?, string?)"/>.</summary>
    public static NotificationsManager Notifications { get; private set; } = null!;

    public static UserManager User { get; private set; } = null!;

    /// <summary>The app id given to <see cref="Initialize"/>; null before.</summary>
    public static string? AppId { get; private set; }

    public static void Initialize(string appId)
    {
        AppId = appId;
        User.StartAnonymous();
        User.PushSubscription.Id = Guid.NewGuid().ToString();
        Log.Write($"Initialize (appId length {appId?.Length ?? 0}, log level {Debug.LogLevel}, alert level {Debug.AlertLevel})");
    }

    public static void Login(string externalId)
    {
        User.ExternalId = externalId;
        Log.Write($"Login {externalId}");
    }

    /// <summary>Forgets the external id, emails and aliases and starts a new anonymous user.</summary>
    public static void Logout()
    {
        User.StartAnonymous();
        Log.Write("Logout");
    }

    /// <summary>Test hook: fresh Debug, Notifications and User (drops Clicked handlers) and no AppId.</summary>
    public static void Reset()
    {
        Debug = new DebugManager();
        User = new UserManager();
        Notifications = new NotificationsManager(User.PushSubscription);
        AppId = null;
    }
}

internal static class Log
{
    public static void Write(string message) => System.Diagnostics.Trace.WriteLine(message, "OneSignal");
}

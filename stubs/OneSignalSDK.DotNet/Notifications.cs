// Stand-in for the OneSignalSDK.DotNet package (not served here); written from the app's calls in
// OblaDor.Maui.Infrastructure/src/Navigation/PushNotificationService.cs, OblaDor.Maui.Infrastructure/src/Extensions/NotificationExtensions.cs
// and OblaDor.Maui.Infrastructure/src/Logging/LogEventExtensions.cs. No device, no network: a tap is raised with RaiseClicked.
using OneSignalSDK.DotNet.Core.User;

namespace OneSignalSDK.DotNet.Core.Notifications;

public interface INotificationsManager
{
    event EventHandler<NotificationClickedEventArgs>? Clicked;

    Task<bool> RequestPermissionAsync(bool fallbackToSettings);
}

public class Notification
{
    public string? Title { get; set; }
    public string? Subtitle { get; set; }
    public string? LaunchUrl { get; set; }
    public IDictionary<string, object>? AdditionalData { get; set; }
}

public class NotificationClickResult
{
    public string? ActionId { get; set; }
    public string? Url { get; set; }
}

public class NotificationClickedEventArgs : EventArgs
{
    public NotificationClickedEventArgs(NotificationClickResult result, Notification notification)
    {
        Result = result;
        Notification = notification;
    }

    public NotificationClickResult Result { get; }
    public Notification Notification { get; }
}

public class NotificationsManager : INotificationsManager
{
    private readonly object _lock = new();
    private readonly List<bool> _permissionRequests = new();
    private readonly PushSubscription _subscription;

    public NotificationsManager(PushSubscription subscription)
    {
        _subscription = subscription;
    }

    public event EventHandler<NotificationClickedEventArgs>? Clicked;

    /// <summary>True once permission was asked for (the stand-in always grants it).</summary>
    public bool Permission { get; private set; }

    /// <summary>Test hook: the fallbackToSettings argument of each permission request.</summary>
    public IReadOnlyList<bool> PermissionRequests
    {
        get { lock (_lock) { return _permissionRequests.ToArray(); } }
    }

    public Task<bool> RequestPermissionAsync(bool fallbackToSettings)
    {
        lock (_lock)
        {
            _permissionRequests.Add(fallbackToSettings);
        }
        Permission = true;
        _subscription.OptedIn = true;
        Log.Write($"RequestPermission (fallbackToSettings {fallbackToSettings}): granted");
        return Task.FromResult(true);
    }

    /// <summary>Test/host hook: raises Clicked as a tap on a notification would.</summary>
    public void RaiseClicked(NotificationClickedEventArgs args)
    {
        Log.Write($"Clicked: {args.Notification.LaunchUrl ?? args.Result.Url}");
        Clicked?.Invoke(this, args);
    }

    /// <summary>Test/host hook: builds a tapped notification whose launch URL (and click URL) is <paramref name="launchUrl"/> and raises Clicked.</summary>
    public NotificationClickedEventArgs RaiseClicked(string? launchUrl, IDictionary<string, object>? additionalData = null, string? title = null)
    {
        var args = new NotificationClickedEventArgs(
            new NotificationClickResult { Url = launchUrl },
            new Notification { Title = title, LaunchUrl = launchUrl, AdditionalData = additionalData });
        RaiseClicked(args);
        return args;
    }
}

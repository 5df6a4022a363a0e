/*
 * Formats OneSignal notification click events as single-line debug strings, with the event
 * overload composing the result and notification overloads.
 */
using OneSignalSDK.DotNet.Core.Notifications;

namespace OblaDor.Maui.Infrastructure.Extensions;

public static class NotificationExtensions
{
    public static string ToDebugString(this NotificationClickedEventArgs e)
    {
        // Both Result and Notification are dereferenced by the nested calls, so neither may be
        // null.
        return $"{nameof(NotificationClickedEventArgs)}: Result: {e.Result.ToDebugString()} Notification: {e.Notification.ToDebugString()}";
    }

    public static string ToDebugString(this NotificationClickResult result)
    {
        return $"{nameof(NotificationClickResult)}: ActionId: {result.ActionId} Url: {result.Url}";
    }

    public static string ToDebugString(this Notification notification)
    {
        return $"{nameof(Notification)}: Title: {notification.Title} Subtitle: {notification.Subtitle} LaunchUrl: {notification.LaunchUrl}";
    }
}

using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Infrastructure.Logging;
using OneSignalSDK.DotNet.Core.Notifications;

namespace OblaDor.Maui.Infrastructure.Navigation;

public partial class PushNotificationService
{
    /// <summary>
    /// Logs the tapped notification and publishes it, so the app opens what it links to.
    /// </summary>
    private async void Notifications_Clicked(object? sender, NotificationClickedEventArgs e)
    {
        try
        {
            _logger.LogTappedPushNotification(e.Notification);
            await _mediator.Publish(new PushNotification(e.Notification.LaunchUrl, e.Notification.AdditionalData));
        }
        catch (Exception exception)
        {
            _exceptionHandlerService.HandleThrownException(exception);
        }
    }
}

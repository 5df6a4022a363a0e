/*
 * Starts listening for push notifications and asynchronously prompts for push notification
 * permission.
 */
namespace OblaDor.Maui.Application.Navigation;

public interface IPushNotificationService
{
    void StartListening();
    Task PromptForPushNotificationsPermissionAsync();
}

/*
 * Contract for a stored device identifier and push-prompt flag.
 */
namespace OblaDor.Maui.Interfaces;

public interface IUserPreferencesService
{
    string DeviceId { get; }

    bool HasPushNotificationsPermissionPromptBeenShown { get; set; }
}

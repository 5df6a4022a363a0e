/*
 * Exposes a read-only device identifier and a settable flag for whether the push permission prompt
 * was shown.
 */
namespace OblaDor.Maui.Infrastructure.Services;

public interface IUserPreferencesService
{
	string DeviceId { get; }
	bool HasPushNotificationsPermissionPromptBeenShown { get; set; }
}

/*
 * Keeps per-device settings in MAUI Preferences. The device identifier is fetched once, at
 * construction, and served from a Lazy field; the push-prompt flag is read and written through
 * Preferences on every access.
 */
using OblaDor.Maui.Interfaces;

namespace OblaDor.Maui.Services;

public class UserPreferencesService : IUserPreferencesService
{
    private const string CurrentMarketKey = "CurrentMarketKey";
    private const string PushNotificationsPermissionPromptShownKey = "PushNotificationsPermissionPromptShownKey";
    private const int AnonymousUserId = 0;
    private const string LastLoggedInUserKey = "LastLoggedInUserKey";

    private Lazy<string> deviceId;

    public UserPreferencesService()
    {
        deviceId = new Lazy<string>(GetDeviceId());
    }

    private string GetDeviceId()
    {
        string deviceId = Preferences.Get("DeviceId", string.Empty);
        // A missing or blank entry gets a fresh GUID, which is saved so that later launches return
        // the same identifier.
        if (string.IsNullOrWhiteSpace(deviceId))
        {
            deviceId = Guid.NewGuid().ToString();
            Preferences.Set("DeviceId", deviceId);
        }
        return deviceId;
    }

    public bool IsInitialized => deviceId.IsValueCreated;

    public string DeviceId => deviceId.Value;

    public bool HasPushNotificationsPermissionPromptBeenShown
    {
        // Reads false until the setter has stored a value.
        get => Preferences.Get(PushNotificationsPermissionPromptShownKey, false);
        set => Preferences.Set(PushNotificationsPermissionPromptShownKey, value);
    }
}

/*
 * Stores per-device values in MAUI Preferences: a device id that is generated once as a GUID and
 * reused on later launches, and whether the push permission prompt was shown.
 */
namespace OblaDor.Maui.Infrastructure.Services;

public class UserPreferencesService : IUserPreferencesService
{
    private Lazy<string> deviceId;

    public UserPreferencesService()
    {
        // GetDeviceId runs here in the constructor, because its result rather than a delegate is
        // passed to the Lazy.
        deviceId = new(GetDeviceId());
    }

    private string GetDeviceId()
    {
        var deviceId = Preferences.Get("DeviceId", string.Empty);

        // A missing or blank stored value gets a new GUID, which is saved so that later reads
        // return the same id.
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
        // Defaults to false until the setter stores a value.
        get => Preferences.Get(PushNotificationsPermissionPromptShownKey, default(bool));
        set => Preferences.Set(PushNotificationsPermissionPromptShownKey, value);
    }

    private const string CurrentMarketKey = nameof(CurrentMarketKey);
    private const string PushNotificationsPermissionPromptShownKey = nameof(PushNotificationsPermissionPromptShownKey);
    private const int AnonymousUserId = 0;
    private const string LastLoggedInUserKey = nameof(LastLoggedInUserKey);
}

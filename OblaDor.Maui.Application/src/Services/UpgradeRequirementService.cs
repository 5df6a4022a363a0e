using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Notifications;
using MediatR;

namespace OblaDor.Maui.Application.Services;

/// <summary>
/// Checks whether an upgrade is required based on the configured minimum version
/// and the current application version/platform.
/// Keys in configuration: upgrade.minVersion, upgrade.storeUrl.android, upgrade.storeUrl.ios, upgrade.message
/// If the values are missing or malformed, no upgrade is required.
/// </summary>
public class UpgradeRequirementService : IUpgradeRequirementService
{
    private readonly IConfigurationService _configurationService;
    private readonly IAppEnvironment _env;
    private readonly IMediator _mediator;
    private readonly ISyncService _syncService;

    private const string MinVersionKey = "upgrade.minVersion";
    private const string AndroidUrlKey = "upgrade.storeUrl.android";
    private const string IosUrlKey = "upgrade.storeUrl.ios";
    private const string MessageKey = "upgrade.message";

    public UpgradeRequirementService(IConfigurationService configurationService,
                                     ISyncService syncService,
                                     IAppEnvironment env,
                                     IMediator mediator)
    {
        _configurationService = configurationService;
        _env = env;
        _mediator = mediator;
        _syncService = syncService;
    }

    /// <summary>
    /// Ensure replication on configuration items is running and then check for whether
    /// an upgrade is required.
    /// </summary>
    public async Task<UpgradeRequirementResult> InitializeAndCheckAsync()
    {
        // The check uses whatever configuration values are available before replication is
        // started. Awaiting replication afterwards does not change the returned result.
        var result = CheckRequirement(_env.VersionString, _env.PlatformString);

        // don't block checking whether an upgrade is required if the replication is erroring or not able to start
        await _syncService.StartContinuousConfigurationItemsReplicationAsync();

        return result;
    }

    /// <summary>
    /// Check for an upgrade requirement and notify via MediatR if one is needed.
    /// </summary>
    public UpgradeRequirementResult CheckRequirement(string currentVersion,
                                                     string platform)
    {
        var result = EvaluateUpgradeRequirement(currentVersion,
                                                platform);

        // A notification is published only for a required upgrade that has a non-blank minimum
        // version.
        if (result.Required && !string.IsNullOrWhiteSpace(result.MinVersion))
        {
            var notification = new UpgradeRequiredNotification(true,
                                                               result.MinVersion!,
                                                               result.Message,
                                                               result.StoreUrl);

            // fire-and-forget notification so callers (StartPage) don't need to await
            _mediator.Publish(notification)
                     .ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// Recheck whether or not an update is required, and don't notify if one is required.
    /// </summary>
    /// <param name="currentVersion">Version of the running app.</param>
    /// <param name="platform">Platform string (Android|iOS).</param>
    public UpgradeRequirementResult ReCheckRequirement(string currentVersion,
                                                       string platform)
    {
        // Same evaluation as CheckRequirement but without publishing, so rechecks never raise a
        // second notification.
        return EvaluateUpgradeRequirement(currentVersion,
                                          platform);
    }

    /// <summary>
    /// Evaluate the requirement purely (no notification).
    /// </summary>
    private UpgradeRequirementResult EvaluateUpgradeRequirement(string currentVersion,
                                                                string platform)
    {
        // A missing or blank minimum version, or an unparsable minimum or current version, all
        // return NotRequired. Bad data never blocks the app.
        var minVersionString = _configurationService.GetConfigurationValue(MinVersionKey);

        if (string.IsNullOrWhiteSpace(minVersionString))
        {
            return UpgradeRequirementResult.NotRequired;
        }

        if (!Version.TryParse(minVersionString, out var minVersion))
        {
            // malformed config -- don't block app start, but log via caller if desired
            return UpgradeRequirementResult.NotRequired;
        }

        if (!Version.TryParse(currentVersion, out var curVersion))
        {
            return UpgradeRequirementResult.NotRequired;
        }

        // Version treats an undefined component as lower than zero. So "2.1" is less than "2.1.0",
        // and a minimum of "2.1.0" with a current version of "2.1" requires an upgrade.
        if (minVersion > curVersion)
        {
            // Only a null message falls back to the default text. An empty configured message is
            // used as is.
            var message = _configurationService.GetConfigurationValue(MessageKey) ??
                          "A newer version of the app is required to continue.";

            string? storeUrl;

            // Any platform other than "Android" (case-insensitive) gets the iOS url. A missing url
            // is passed on as null.
            if (platform.Equals("Android", StringComparison.OrdinalIgnoreCase))
            {
                storeUrl = _configurationService.GetConfigurationValue(AndroidUrlKey);
            }
            else
            {
                storeUrl = _configurationService.GetConfigurationValue(IosUrlKey);
            }

            return UpgradeRequirementResult.CreateRequired(minVersionString,
                                                           message,
                                                           storeUrl);
        }

        // When no upgrade is needed, the result still reports the configured minimum version, but
        // has no message or url.
        return new UpgradeRequirementResult(false,
                                            minVersionString,
                                            null,
                                            null);
    }
}

/*
 * Responds to a change of signed-in user in three steps. It first sets the user for external crash
 * logging. It then checks whether the running app must be upgraded. Only if no upgrade is required
 * does it switch navigation to the new user and register or clear that user with OneSignal push
 * messaging.
 */
using OblaDor.Maui.Application.Handlers;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Logging;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;
using OneSignalSDK.DotNet;

namespace OblaDor.Maui.Handlers;

public class UserChangedNotificationHandler : BaseNotificationHandler<UserChangedNotification>
{
    private readonly IAppNavigation _appNavigation;
    private readonly IUpgradeRequirementService _upgradeRequirementService;
    private readonly IAppEnvironment _appEnvironment;
    private readonly IExternalLogging _externalLogging;

    public UserChangedNotificationHandler(
        ILogger<UserChangedNotification> logger,
        IAppNavigation appNavigation,
        IUpgradeRequirementService upgradeRequirementService,
        IAppEnvironment appEnvironment,
        IExternalLogging externalLogging)
        : base(logger)
    {
        _appNavigation = appNavigation;
        _upgradeRequirementService = upgradeRequirementService;
        _appEnvironment = appEnvironment;
        _externalLogging = externalLogging;
    }

    protected override Task HandleOrThrow(UserChangedNotification? notification, CancellationToken cancellationToken)
    {
        // Crash reports name the signed-in user, or an anonymous one after sign-out.
        _externalLogging.SetUser(notification!.User);

        // The check uses the running app's version and platform strings.
        var upgradeRequirementResult =
            _upgradeRequirementService.CheckRequirement(_appEnvironment.VersionString,
                _appEnvironment.PlatformString);

        // Returning here leaves navigation and OneSignal unchanged, although the external logging
        // user has already been updated.
        if (upgradeRequirementResult.Required)
        {
            return Task.CompletedTask;
        }

        _appNavigation.ChangeUser(notification!.User);

        // A null user means sign-out, so the OneSignal user is logged out.
        if (notification.User is null)
        {
            OneSignal.Logout();
        }
        else
        {
            // The user's Id becomes the OneSignal login identity. The email and full name are then
            // attached to it, the name under the alias label "FullName".
            OneSignal.Login(notification.User.Id);
            OneSignal.User.AddEmail(notification.User.Email);
            OneSignal.User.AddAlias("FullName", notification.User.FullName);
        }

        return Task.CompletedTask;
    }
}

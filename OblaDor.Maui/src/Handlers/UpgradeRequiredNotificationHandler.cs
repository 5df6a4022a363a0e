/*
 * Pushes the upgrade page for an upgrade-required notification, passing its fields as query
 * parameters, unless the current route already ends in the upgrade route. AppNavigation puts each
 * route into IAppStateManager before navigating, so a repeated notification finds the page already
 * current.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Handlers;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Handlers;

/// <summary>
/// Opens the upgrade page when IUpgradeRequirementService finds a required upgrade, unless it is already shown.
/// </summary>
public class UpgradeRequiredNotificationHandler : BaseNotificationHandler<UpgradeRequiredNotification>
{
    private readonly IAppNavigation _appNavigation;
    private readonly IAppStateManager _appStateManager;

    public UpgradeRequiredNotificationHandler(
        ILogger<UpgradeRequiredNotification> logger,
        IAppNavigation appNavigation,
        IAppStateManager appStateManager)
        : base(logger)
    {
        _appNavigation = appNavigation;
        _appStateManager = appStateManager;
    }

    protected override Task HandleOrThrow(UpgradeRequiredNotification? notification, CancellationToken cancellationToken)
    {
        // With no app state the comparison is false, and the page is pushed.
        if (_appStateManager.AppState?.NavigationRoute.Route.EndsWith("/" + NavigationConstants.UpgradeRoute) == true)
        {
            return Task.CompletedTask;
        }

        // Missing optional fields go in as empty strings, so each parameter holds a value; the
        // notification itself must not be null.
        _appNavigation.Push<UpgradeViewModel>(new Dictionary<string, object>
        {
            { QueryParameterNames.IsMandatory, notification!.IsMandatory },
            { QueryParameterNames.MinVersion, notification.MinVersion ?? string.Empty },
            { QueryParameterNames.Message, notification.Message ?? string.Empty },
            { QueryParameterNames.StoreUrl, notification.StoreUrl ?? string.Empty }
        });

        return Task.CompletedTask;
    }
}

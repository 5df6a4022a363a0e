using OblaDor.Maui.Application.Handlers;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Handlers;

/// <summary>
/// Opens the upgrade page when IUpgradeRequirementService finds a required upgrade.
/// </summary>
public class UpgradeRequiredNotificationHandler : BaseNotificationHandler<UpgradeRequiredNotification>
{
    private readonly IAppNavigation _appNavigation;

    public UpgradeRequiredNotificationHandler(
        ILogger<UpgradeRequiredNotification> logger,
        IAppNavigation appNavigation)
        : base(logger)
    {
        _appNavigation = appNavigation;
    }

    protected override Task HandleOrThrow(UpgradeRequiredNotification? notification, CancellationToken cancellationToken)
    {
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

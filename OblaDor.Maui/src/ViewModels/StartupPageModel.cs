using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Identity;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Runs the start-up sequence on the startup page: the data source, the upgrade check, the silent
/// sign-in (its UserChangedNotification makes the handler call ChangeUser, which opens Landing or
/// All Markets) and a deep link that arrived meanwhile. A failure shows the retry view.
/// </summary>
public partial class StartupPageModel : BasePageModel
{
    private readonly IDataSourceManager _dataSourceManager;
    private readonly IUpgradeRequirementService _upgradeRequirementService;
    private readonly IIdentityService _identityService;
    private readonly IAppNavigation _appNavigation;
    private readonly IExceptionHandlerService _exceptionHandlerService;

    public StartupPageModel(ILogger<StartupPageModel> logger,
        IDataSourceManager dataSourceManager,
        IAlertService alertService,
        IUpgradeRequirementService upgradeRequirementService,
        IIdentityService identityService,
        IAppNavigation appNavigation,
        IExceptionHandlerService exceptionHandlerService)
        : base(logger, dataSourceManager, alertService)
    {
        _dataSourceManager = dataSourceManager;
        _upgradeRequirementService = upgradeRequirementService;
        _identityService = identityService;
        _appNavigation = appNavigation;
        _exceptionHandlerService = exceptionHandlerService;

        // The spinner shows until the sequence has run; the retry view only after a failure.
        IsBusy = true;
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        if (firstAppearing)
        {
            await StartAsync();
        }
    }

    [RelayCommand]
    private Task TryAgain() => StartAsync();

    private async Task StartAsync()
    {
        try
        {
            IsBusy = true;

            _appNavigation.Initialize(NavigationConstants.StartupRouteAbsolutePath);
            await _dataSourceManager.InitializeAsync();

            // A required upgrade publishes UpgradeRequiredNotification, whose handler opens the
            // upgrade page; the sequence stops here.
            var upgradeRequirementResult = await _upgradeRequirementService.InitializeAndCheckAsync();
            if (upgradeRequirementResult.Required)
            {
                return;
            }

            await _identityService.RefreshLoginAsync(CancellationToken.None);
            await _appNavigation.TryPendingNavigationAsync();
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Start-up failed");
            _exceptionHandlerService.HandleThrownException(e);
            IsBusy = false;
        }
    }
}

/*
 * Backs the profile drawer. Each time it appears it copies the current AppState and looks up the
 * profile item for the signed-in user and the selected market, wrapping the first result in a
 * ProfileModel. The two navigation methods pass straight to IAppNavigation. The link commands hand
 * their URL parameter to the platform launcher, and sign-out goes to the identity service. A
 * failed profile lookup or sign-out goes to the exception handler and is then shown as an alert.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Identity;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// The profile drawer: the signed-in user, their registration for the selected market, links and
/// sign-out. ProfilePage's code-behind closes the drawer before it calls OpenScanAndGo or
/// UpcomingMarkets.
/// </summary>
public partial class ProfileViewModel : BasePageModel, ITransientViewModel
{
    private readonly IAppStateManager _appStateManager;
    private readonly IAppNavigation _appNavigation;
    private readonly IIdentityService _identityService;
    private readonly IMarketService _marketService;
    private readonly IExceptionHandlerService _exceptionHandlerService;

    [ObservableProperty]
    private AppState? _appState;

    [ObservableProperty]
    private ProfileModel? _profileModel;

    public ProfileViewModel(ILogger<ProfileViewModel> logger,
        IDataSourceManager dataSourceManager,
        IAlertService alertService,
        IAppStateManager appStateManager,
        IAppNavigation appNavigation,
        IIdentityService identityService,
        IMarketService marketService,
        IExceptionHandlerService exceptionHandlerService)
        : base(logger, dataSourceManager, alertService)
    {
        _appStateManager = appStateManager;
        _appNavigation = appNavigation;
        _identityService = identityService;
        _marketService = marketService;
        _exceptionHandlerService = exceptionHandlerService;

        // Built once per instance from the platform's version and build strings: version "2.1"
        // with build "45" gives "Version 2.1.45".
        AppVersion = $"Version {AppInfo.VersionString}.{AppInfo.BuildString}";
    }

    public string AppVersion { get; }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        // Read on every appearing, not just the first, so a user or market change since the drawer
        // last opened shows up.
        AppState = _appStateManager.AppState;

        // ProfileModel needs both a user and a selected market; if either is missing it becomes
        // null. If the lookup returns several items, only the first is kept, and an empty result
        // also gives null.
        try
        {
            // The account name belongs to the registration for the selected market.
            ProfileModel = AppState is { User: { } user, NavigationRoute.SelectedMarketId: { } marketId }
                ? _marketService.GetProfileItem(user, marketId).Select(dataModel => new ProfileModel(dataModel)).FirstOrDefault()
                : null;
        }
        catch (Exception e)
        {
            // The previous ProfileModel stays in place when the lookup throws.
            _exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }

    public void OpenScanAndGo() => _appNavigation.Push<ScanAndGoViewModel>();

    public void UpcomingMarkets() => _appNavigation.LeaveMarket();

    /// <summary>
    /// The URL is the command parameter given by the view; the launcher opens it outside the app.
    /// </summary>
    [RelayCommand]
    private async Task HelpAndSupport(string url) => await Launcher.OpenAsync(url);

    [RelayCommand]
    private async Task GiveFeedback(string url) => await Launcher.OpenAsync(url);

    /// <summary>
    /// LogoutAsync publishes UserChangedNotification(null), whose handler goes to the landing page.
    /// </summary>
    [RelayCommand]
    private async Task SignOut(CancellationToken cancellationToken)
    {
        try
        {
            // The token comes from the generated async command, so cancelling that command cancels
            // the logout call.
            await _identityService.LogoutAsync(cancellationToken);
        }
        catch (Exception e)
        {
            _exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }
}

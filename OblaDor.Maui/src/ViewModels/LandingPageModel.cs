/*
 * Drives the landing screen: it shows the app version, offers sign-in and help links, and opens
 * developer tools when IsDebug is set. On the first appearance it asks for push-notification
 * permission once, recording in user preferences that the prompt was shown. A deep link needing
 * authentication triggers a confirmation dialog, whether navigation raises it as an event or it is
 * found pending in app state on navigation. Accepting runs the same sign-in command as the button,
 * which checks connectivity and then calls the identity service while IsBusy is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Exceptions;
using OblaDor.Maui.Application.Identity;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Infrastructure.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Identity.Client;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using IAlertService = OblaDor.Maui.Interfaces.IAlertService;
using IAppNavigation = OblaDor.Maui.Interfaces.IAppNavigation;
using OperationCanceledException = System.OperationCanceledException;
using Exception = System.Exception;
using Microsoft.Maui.Devices;
using OblaDor.Maui.Application.Navigation;

namespace OblaDor.Maui.ViewModels;

public partial class LandingPageModel : BasePageModel
{
    private readonly IIdentityService _identityService;
    private readonly IAppNavigation _appNavigation;
    private readonly IExceptionHandlerService _exceptionHandlerService;
    private readonly IUserPreferencesService _userPreferencesService;
    private readonly IPushNotificationService _pushNotificationService;

    [ObservableProperty]
    private string? _version;

    [ObservableProperty]
    private string? _build;

    public LandingPageModel(ILogger<LandingPageModel> logger, 
        IDataSourceManager dataSourceManager, 
        IAlertService alertService,
        IIdentityService identityService,
        IAppNavigation appNavigation,
        IExceptionHandlerService exceptionHandlerService,
        IUserPreferencesService userPreferencesService,
        IPushNotificationService pushNotificationService)
        : base(logger, dataSourceManager, alertService)
    {
        _identityService = identityService;
        _appNavigation = appNavigation;
        // Subscribing in the constructor catches links raised while this page model exists;
        // OnNavigatedTo covers a route already pending before that.
        _appNavigation.DeepLinkArrivedRequiringAuthentication += AppNavigation_OnDeepLinkArrivedRequiringAuthentication;
        _exceptionHandlerService = exceptionHandlerService;
        _userPreferencesService = userPreferencesService;
        _pushNotificationService = pushNotificationService;

        _version = $"Version {AppInfo.VersionString}.{AppInfo.BuildString}";
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        // The stored flag keeps the prompt from reappearing on later first appearances. It is set
        // only after the prompt call returns, so a throwing prompt is tried again next time.
        if (firstAppearing && !_userPreferencesService.HasPushNotificationsPermissionPromptBeenShown)
        {
            await _pushNotificationService.PromptForPushNotificationsPermissionAsync();
            _userPreferencesService.HasPushNotificationsPermissionPromptBeenShown = true;
        }
    }

    public override async Task OnNavigatedTo(bool firstNavigation)
    {
        if (AppStateManager.AppState.NavigationRoute.PendingNavigationRoute is { } pendingNavigationRoute)
        {
            // Reuses the event handler so a pending route and a freshly raised link show the same
            // dialog.
            AppNavigation_OnDeepLinkArrivedRequiringAuthentication(
                new DeepLinkArrivedRequiringAuthenticationEventArgs(pendingNavigationRoute));
        }

        await base.OnNavigatedTo(firstNavigation);
    }

    /// <summary>
    /// IncludeCancelCommand makes the toolkit generate a cancel command that cancels the token
    /// passed in here.
    /// </summary>
    [RelayCommand(IncludeCancelCommand = true)]
    private async Task LogInAsUser(CancellationToken cancellationToken)
    {
        if (InternetAccess())
        {
            await AuthenticateAsync(cancellationToken);
        }
        else
        {
            // Without internet no login is attempted, only this alert.
            await alertService.ShowAlertAsync("Error",
                "Internet Connection is Required for Login, but You are not connected. Try again when connected",
                "OK");
        }
    }

    [RelayCommand]
    private async Task HelpAndSupport(string url) => await Launcher.OpenAsync(url);

    [RelayCommand]
    private void ShowDeveloperTools()
    {
        if (IsDebug)
        {
            // When IsDebug is false the command does nothing.
            _appNavigation.Push<DeveloperToolsPageModel>();
        }
    }

    /// <summary>
    /// A deep link that needs a signed-in user stays pending in AppNavigation; signing in opens it
    /// (ChangeUser), so the user is asked to sign in.
    /// </summary>
    private void AppNavigation_OnDeepLinkArrivedRequiringAuthentication(DeepLinkArrivedRequiringAuthenticationEventArgs args)
    {
        Logger.LogInformation("Sign-in required to open {NavigationRoute}", args.PendingNavigationRoute);
        // Only acceptance runs the sign-in command; Cancel does nothing further. The null argument
        // is fine because the command's token comes from the toolkit, not the parameter.
        alertService.ShowConfirmation("Sign In", "Please sign in to open this link.",
            accepted => { if (accepted) LogInAsUserCommand.Execute(null); }, "Sign In", "Cancel");
    }

    private async Task AuthenticateAsync(CancellationToken cancellationToken)
    {
        try
        {
            // IsBusy is set inside the try so the finally block clears it on every outcome,
            // including the ignored exceptions.
            IsBusy = true;
            await _identityService.LoginAsync(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // no-op
        }
        catch (UserCanceledException)
        {
            // no-op
        }
        catch (MsalServiceException)
        {
            // no-op
        }
        catch (Exception e)
        {
            // Only errors other than cancellation, user cancel and MsalServiceException reach the
            // log, and none of them is shown to the user.
            Logger.LogError(e, "An unexpected authentication error occured.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private static bool InternetAccess()
    {
        var access = Connectivity.Current.NetworkAccess;

        // Only full Internet access counts, so Local, ConstrainedInternet or None all make login
        // show the no-connection alert.
        return access == NetworkAccess.Internet;
    }
}

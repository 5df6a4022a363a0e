/*
 * Binds the shell to its view model and turns app-state changes into Shell navigation. The
 * constructor subscribes to AppStateChanged. When a new state carries a route not yet marked as
 * navigated, the handler marks it and navigates, switching to the main thread if needed. After
 * each navigation, OnNavigated lets AppNavigation postprocess back navigation. It then records the
 * app state's route URI as an analytics event and as a breadcrumb.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Logging;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class AppShell : Microsoft.Maui.Controls.Shell
{
    private readonly IAppNavigation _appNavigation;
    private readonly IExceptionHandlerService _exceptionHandlerService;
    private readonly ILogger<AppShell> _logger;
    private readonly IAppStateManager _appStateManager;
    private readonly IAnalyticsService _analyticsService;
    private readonly IExternalLogging _externalLogging;

    /// <summary>Initializes a new instance of the <see cref="AppShell"/> class.</summary>
    public AppShell(
        AppShellViewModel appShellViewModel,
        IAppStateManager appStateManager,
        IAppNavigation appNavigation,
        IExceptionHandlerService exceptionHandlerService,
        ILogger<AppShell> logger,
        IAnalyticsService analyticsService,
        IExternalLogging externalLogging)
    {
        BindingContext = appShellViewModel;
        this._appNavigation = appNavigation;
        this._exceptionHandlerService = exceptionHandlerService;
        this._logger = logger;
        this._appStateManager = appStateManager;
        this._analyticsService = analyticsService;
        this._externalLogging = externalLogging;
        // Subscribing before InitializeComponent means any state change raised from here on
        // already reaches the handler.
        _appStateManager.AppStateChanged += AppStateManager_AppStateChanged;
        InitializeComponent();
    }

    private async Task NavigateAsync(NavigationRoute navigationRoute)
    {
        ArgumentNullException.ThrowIfNull(navigationRoute);
        _logger.LogAppShellNavigateAsync(navigationRoute.ToUriString());
        // The app state may change on a background thread, so the GoToAsync call is moved onto the
        // main thread in that case.
        if (!MainThread.IsMainThread)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
                GoToAsync(navigationRoute.Route, true, navigationRoute.RouteParameters));
        }
        else
        {
            await GoToAsync(navigationRoute.Route, true, navigationRoute.RouteParameters);
        }
    }

    /// <summary>
    /// Goes to a route that was put into the app state without navigating (AlreadyNavigated false);
    /// AppNavigation marks the routes it navigates itself, so those are skipped.
    /// </summary>
    private async void AppStateManager_AppStateChanged(AppStateChangedEventArgs args)
    {
        // The handler is async void, so nothing can observe an exception thrown out of it. Every
        // failure is therefore caught here and handed to the exception handler.
        try
        {
            if (!args.AppState.NavigationRoute.AlreadyNavigated)
            {
                // The flag is set before awaiting. A second change event carrying the same route
                // object then sees it as handled and does not navigate again.
                args.AppState.NavigationRoute.AlreadyNavigated = true;
                await NavigateAsync(args.AppState.NavigationRoute);
            }
        }
        catch (Exception e)
        {
            _exceptionHandlerService.HandleThrownException(e);
        }
    }

    protected override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
        _appNavigation?.PostprocessBackNavigation(args);

        // track
        if (_appStateManager.AppState is not null)
        {
            var uri = _appStateManager.AppState.NavigationRoute.ToUriString();
            _analyticsService.TrackEvent("Navigated", new Dictionary<string, object> { { "Uri", uri } });
            _externalLogging.RecordBreadcrumb(uri);
        }
    }
}

using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Enums;
using OblaDor.Maui.Exceptions;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using TabType = OblaDor.Maui.Application.Enums.TabType;

namespace OblaDor.Maui.Services;

/// <summary>
/// Navigates the AppShell and keeps IAppStateManager in step: every navigation first puts the new route
/// with its parameters into the app state (page models read it in their constructors), then calls
/// Shell.GoToAsync with the same parameters. Navigations run one at a time on the main thread.
/// Each tab and each root page keeps a stack of routes: its shell page's route at the bottom, then one
/// route per page pushed on it ("//market/home/exhibitorprofile"); the app state holds the top of the
/// current stack. Pages pushed inside a market carry the market's MarketId, so SelectedMarketId stays set.
/// </summary>
public class AppNavigation : IAppNavigation
{
    private readonly INavigationRouteManager _navigationRouteManager;
    private readonly IAppStateManager _appStateManager;
    private readonly IExceptionHandlerService _exceptionHandlerService;
    private readonly ILogger<AppNavigation> _logger;
    private readonly ISyncService _syncService;
    private readonly SemaphoreSlim _navigationLock = new(1, 1);

    private readonly Dictionary<TabType, Stack<NavigationRoute>> _navigationStacksByTab = new();
    private readonly Dictionary<RootPageType, Stack<NavigationRoute>> _navigationStacksByRootPage = new();
    private Stack<NavigationRoute> _currentStack;

    /// <summary>
    /// A deep link that arrived before the app state was initialized or before a user signed in.
    /// </summary>
    private NavigationRoute? _pendingNavigationRoute;

    /// <summary>
    /// True while this class's own GoToAsync runs, so PostprocessBackNavigation leaves the stacks alone.
    /// </summary>
    private bool _navigating;

    /// <summary>
    /// Back navigations this class started (Pop, PopAll) whose Navigated event has not arrived yet.
    /// </summary>
    private int _pendingOwnBackNavigations;

    public event LeavingMarketEvent? LeavingMarket;

    public event DeepLinkArrivedRequiringAuthenticationEvent? DeepLinkArrivedRequiringAuthentication;

    public AppNavigation(
        INavigationRouteManager navigationRouteManager,
        IAppStateManager appStateManager,
        IExceptionHandlerService exceptionHandlerService,
        ILogger<AppNavigation> logger,
        ISyncService syncService)
    {
        _navigationRouteManager = navigationRouteManager;
        _appStateManager = appStateManager;
        _exceptionHandlerService = exceptionHandlerService;
        _logger = logger;
        _syncService = syncService;

        // The shell starts on its first item, the startup page.
        _currentStack = StackFor(_navigationStacksByRootPage, RootPageType.Startup);
        _currentStack.Push(NewRoute(NavigationConstants.StartupRouteAbsolutePath, null));
    }

    private User? CurrentUser => _appStateManager.AppState?.User;

    private string CurrentLocation => _currentStack.Peek().ToUriString();

    /// <summary>
    /// Initializes the app state with the route the shell shows now; does nothing once it is initialized.
    /// </summary>
    public void Initialize(string initialRoute)
    {
        if (_appStateManager.AppState is not null)
        {
            return;
        }

        var rootPageType = _navigationRouteManager.GetRootPageTypeForRoute(initialRoute)
                           ?? throw new NavigationException($"The initial route is not a root page route: {initialRoute}");

        var navigationRoute = NewRoute(initialRoute, null);
        _currentStack = StackFor(_navigationStacksByRootPage, rootPageType);
        _currentStack.Clear();
        _currentStack.Push(navigationRoute);
        _appStateManager.Update(CurrentUser!, navigationRoute);
    }

    public Task TryPendingNavigationAsync(Action<NavigationRoute>? onAuthenticationRequiredForPendingRoute = null) =>
        RunAsync(() =>
        {
            if (_pendingNavigationRoute is not { } pendingNavigationRoute)
            {
                _logger.LogNoPendingNavigationToProcess();
                return Task.CompletedTask;
            }

            if (RequiresUser(pendingNavigationRoute) && CurrentUser is null)
            {
                _logger.LogInvokingOnAuthenticationRequiredForPendingRouteCallback(pendingNavigationRoute);
                onAuthenticationRequiredForPendingRoute?.Invoke(pendingNavigationRoute);
                return Task.CompletedTask;
            }

            _pendingNavigationRoute = null;
            _logger.LogNavigatingToPendingNavigationRoute(pendingNavigationRoute);
            return NavigateToAsync(CurrentUser, pendingNavigationRoute);
        });

    /// <summary>
    /// A signed-in user goes to the pending deep link, if any, else to All Markets; no user goes to Landing
    /// (whose route carries the pending deep link). The same user signed in again stays where they are.
    /// </summary>
    public void ChangeUser(User user) => Run(nameof(ChangeUser), () =>
    {
        if (user is not null && _pendingNavigationRoute is { } pendingNavigationRoute)
        {
            _pendingNavigationRoute = null;
            _logger.LogNavigatingToPendingNavigationRoute(pendingNavigationRoute);
            return NavigateToPendingAsync(user, pendingNavigationRoute);
        }

        if (user is not null && user.Equals(CurrentUser) && !IsOnRootPage(RootPageType.Startup) && !IsOnRootPage(RootPageType.Landing))
        {
            return Task.CompletedTask;
        }

        var navigationRoute = NewRoute(
            _navigationRouteManager.GetRouteForRootPageType(user is null ? RootPageType.Landing : RootPageType.AllMarkets), null);

        if (user is null)
        {
            navigationRoute.PendingNavigationRoute = _pendingNavigationRoute;
        }

        return NavigateToAsync(user, navigationRoute);
    });

    public void EnterMarket(int marketId, TabType tabType) => Run(nameof(EnterMarket), () =>
        NavigateToAsync(CurrentUser, NewRoute(_navigationRouteManager.GetRouteForTabType(tabType),
            new Dictionary<string, object> { { QueryParameterNames.MarketId, marketId } })));

    /// <summary>
    /// Raises LeavingMarket, goes to All Markets and clears the selected market.
    /// </summary>
    public void LeaveMarket() => Run(nameof(LeaveMarket), () =>
        NavigateToAsync(CurrentUser, NewRoute(_navigationRouteManager.GetRouteForRootPageType(RootPageType.AllMarkets), null)));

    /// <summary>
    /// Browser links open in the embedded browser when navigateInApp is true, else outside the app. App
    /// links are validated and navigated to, or kept pending until the app state is initialized or a user
    /// signs in (raising DeepLinkArrivedRequiringAuthentication). Invalid links are logged and refused.
    /// </summary>
    public Task OpenUriAsync(string uriString, bool? navigateInApp = null)
    {
        _logger.LogAppNavigationOpenUri(uriString, navigateInApp);

        return RunAsync(async () =>
        {
            try
            {
                if (!_navigationRouteManager.TryParseUriAndNavigationRoute(uriString, out var uri, out var navigationRoute))
                {
                    if (navigateInApp == true)
                    {
                        // EmbeddedBrowserPageModel unescapes the parameter.
                        await PushAsync(_navigationRouteManager.GetRelativeRoute<EmbeddedBrowserPageModel>(),
                            new Dictionary<string, object> { { QueryParameterNames.Uri, Uri.EscapeDataString(uriString) } });
                    }
                    else
                    {
                        await Launcher.OpenAsync(uri);
                    }

                    return;
                }

                _navigationRouteManager.ThrowIfInvalidRoute(navigationRoute);

                if (_appStateManager.AppState is null)
                {
                    _pendingNavigationRoute = navigationRoute;
                    _logger.LogInformation("Keeping {NavigationRoute} pending: {Reason}", navigationRoute, SetPendingNavigationRouteSuccessReason.AppStateNotInitialized);
                    return;
                }

                if (RequiresUser(navigationRoute) && CurrentUser is null)
                {
                    _pendingNavigationRoute = navigationRoute;
                    _logger.LogInformation("Keeping {NavigationRoute} pending: {Reason}", navigationRoute, SetPendingNavigationRouteSuccessReason.AuthenticationRequired);
                    DeepLinkArrivedRequiringAuthentication?.Invoke(new DeepLinkArrivedRequiringAuthenticationEventArgs(navigationRoute));
                    return;
                }

                await NavigateToAsync(CurrentUser, navigationRoute);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Refused to open {UriString}", uriString);
            }
        });
    }

    public void PushRoute(string relativeRoute, IDictionary<string, object>? parameters = null) =>
        Run(nameof(PushRoute), () => PushAsync(relativeRoute, parameters));

    public void Push<TBasePageModel>(IDictionary<string, object>? parameters = null) where TBasePageModel : BasePageModel
    {
        _logger.LogAppNavigationPush(typeof(TBasePageModel).Name);
        Run(nameof(Push), () => PushAsync(_navigationRouteManager.GetRelativeRoute<TBasePageModel>(), parameters));
    }

    /// <summary>
    /// The pushed page model receives resultAction as the ResultAction parameter (BaseResultPageModel).
    /// </summary>
    public void Push<TBaseResultPageModel, T>(IDictionary<string, object> parameters, Action<T> resultAction)
        where TBaseResultPageModel : BaseResultPageModel<T>
    {
        var routeParameters = parameters is null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
        routeParameters[QueryParameterNames.ResultAction] = resultAction;
        Push<TBaseResultPageModel>(routeParameters);
    }

    public void Pop() => Run(nameof(Pop), () =>
    {
        _logger.LogAppNavigationPopppingFrom(false, CurrentLocation);
        return PopAsync(1);
    });

    public void PopAll() => Run(nameof(PopAll), () =>
    {
        _logger.LogAppNavigationPopppingFrom(true, CurrentLocation);
        return PopAsync(_currentStack.Count - 1);
    });

    public void SwitchTabs(TabType tabType, IDictionary<string, object>? parameters = null) => Run(nameof(SwitchTabs), async () =>
    {
        var route = _navigationRouteManager.GetRouteForTabType(tabType);
        _logger.LogSwitchingTabs(route);
        await NavigateToAsync(CurrentUser, NewRoute(route, WithSelectedMarket(parameters)));
        _logger.LogSwitchedTabs(route);
    });

    /// <summary>
    /// Drops the top route of the current stack and puts its parent (with the given parameters added) into
    /// the app state, ahead of the shell's back navigation.
    /// </summary>
    public void PreprocessBackNavigation(IDictionary<string, object>? parameters)
    {
        if (_currentStack.Count > 1)
        {
            _currentStack.Pop();
        }

        var parentNavigationRoute = _currentStack.Peek();

        if (parameters is { Count: > 0 })
        {
            var routeParameters = new Dictionary<string, object>(parentNavigationRoute.RouteParameters);
            foreach (var (name, value) in parameters)
            {
                routeParameters[name] = value;
            }

            _currentStack.Pop();
            parentNavigationRoute = NewRoute(parentNavigationRoute.Route, routeParameters);
            _currentStack.Push(parentNavigationRoute);
        }

        _appStateManager.Update(CurrentUser!, parentNavigationRoute);
        _logger.LogPreprocessedBackNavigation(parentNavigationRoute);
    }

    /// <summary>
    /// Called after every shell navigation. A back navigation the shell made by itself (back button,
    /// gesture) is mirrored here: the popped routes leave the stack and the app state gets the new top.
    /// </summary>
    public void PostprocessBackNavigation(ShellNavigatedEventArgs args)
    {
        if (args.Source is not (ShellNavigationSource.Pop or ShellNavigationSource.PopToRoot))
        {
            return;
        }

        if (_pendingOwnBackNavigations > 0)
        {
            _pendingOwnBackNavigations--;
            return;
        }

        if (_navigating || _currentStack.Count <= 1)
        {
            return;
        }

        var poppedNavigationRoute = _currentStack.Pop();
        while (args.Source == ShellNavigationSource.PopToRoot && _currentStack.Count > 1)
        {
            _currentStack.Pop();
        }

        _appStateManager.Update(CurrentUser!, _currentStack.Peek());
        _logger.LogTabNavigationStackAdjusted(poppedNavigationRoute.ToUriString(),
            _currentStack.ToDebugString(navigationRoute => navigationRoute.ToUriString()));
    }

    /// <summary>
    /// Goes to an absolute route ("//market/home", "//market/home/exhibitorprofile", "//allmarkets"):
    /// rebuilds the stack of its tab or root page, raises LeavingMarket when the selected market changes
    /// away from a market, updates the app state, then navigates.
    /// </summary>
    private async Task NavigateToAsync(User? user, NavigationRoute navigationRoute)
    {
        var tabType = _navigationRouteManager.GetTabTypeForRoute(navigationRoute.Route);
        var rootPageType = _navigationRouteManager.GetRootPageTypeForRoute(navigationRoute.Route);
        var newSelectedMarketId = navigationRoute.SelectedMarketId;

        if (tabType is not null && newSelectedMarketId is null)
        {
            throw new NavigationException($"A market route needs a {QueryParameterNames.MarketId}: {navigationRoute}");
        }

        var rootRoute = tabType is { } tab ? _navigationRouteManager.GetRouteForTabType(tab)
            : rootPageType is { } root ? _navigationRouteManager.GetRouteForRootPageType(root)
            : throw new NavigationException($"No shell page for route: {navigationRoute}");

        if (_appStateManager.AppState?.NavigationRoute.SelectedMarketId is { } oldSelectedMarketId && oldSelectedMarketId != newSelectedMarketId)
        {
            _logger.LogUserLeftMarket(oldSelectedMarketId, newSelectedMarketId, _navigationStacksByTab.ToDebugString());
            _navigationStacksByTab.Clear();
            LeavingMarket?.Invoke(new LeavingMarketEventArgs(oldSelectedMarketId));
        }

        var stack = tabType is { } tabKey
            ? StackFor(_navigationStacksByTab, tabKey)
            : StackFor(_navigationStacksByRootPage, rootPageType!.Value);
        stack.Clear();

        var route = rootRoute;
        foreach (var segment in navigationRoute.Route[rootRoute.Length..].Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            stack.Push(NewRoute(route, navigationRoute.RouteParameters));
            route += "/" + segment;
        }

        navigationRoute.AlreadyNavigated = true;
        stack.Push(navigationRoute);
        _currentStack = stack;

        _appStateManager.Update(user!, navigationRoute);
        await GoToAsync(navigationRoute.Route, navigationRoute.RouteParameters);
    }

    /// <summary>
    /// A pending deep link enters its market without All Markets having been shown: the one-shots of All
    /// Markets and of the market run first when they have not completed (their errors are only logged, as
    /// on those pages). A link that cannot be opened leaves the user on All Markets.
    /// </summary>
    private async Task NavigateToPendingAsync(User user, NavigationRoute navigationRoute)
    {
        try
        {
            if (navigationRoute.SelectedMarketId is { } marketId
                && (_syncService.IsAllMarketsPageDataOneShotIncomplete(user.Id) || _syncService.IsMarketPageDataOneShotIncomplete(user.Id, marketId)))
            {
                try
                {
                    await _syncService.SyncAllMarketsPageDataOneShotAsync(user.Id, _ => { });
                    await _syncService.SyncMarketPageDataOneShotAsync(user.Id, marketId, _ => { });
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Syncing market {MarketId} for {NavigationRoute} failed", marketId, navigationRoute);
                }
            }

            await NavigateToAsync(user, navigationRoute);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Refused to open {NavigationRoute}", navigationRoute);
            await NavigateToAsync(user, NewRoute(_navigationRouteManager.GetRouteForRootPageType(RootPageType.AllMarkets), null));
        }
    }

    private async Task PushAsync(string relativeRoute, IDictionary<string, object>? parameters)
    {
        _navigationRouteManager.ThrowIfInvalidRelativeRoute(relativeRoute);

        var routeParameters = WithSelectedMarket(parameters);
        var navigationRoute = NewRoute($"{_currentStack.Peek().Route}/{relativeRoute}", routeParameters);
        var stack = _currentStack;
        stack.Push(navigationRoute);
        _appStateManager.Update(CurrentUser!, navigationRoute);

        try
        {
            await GoToAsync(relativeRoute, routeParameters);
        }
        catch
        {
            // The page did not come up: the app state returns to the page below.
            if (stack.Count > 1 && ReferenceEquals(stack.Peek(), navigationRoute))
            {
                stack.Pop();
                _appStateManager.Update(CurrentUser!, stack.Peek());
            }

            throw;
        }
    }

    private async Task PopAsync(int count)
    {
        count = Math.Min(count, _currentStack.Count - 1);
        if (count < 1)
        {
            return;
        }

        for (var i = 1; i < count; i++)
        {
            _currentStack.Pop();
        }

        PreprocessBackNavigation(null);

        _pendingOwnBackNavigations++;
        try
        {
            await GoToAsync(string.Join("/", Enumerable.Repeat("..", count)), null);
        }
        catch
        {
            _pendingOwnBackNavigations--;
            throw;
        }
    }

    private async Task GoToAsync(string route, IDictionary<string, object>? parameters)
    {
        _navigating = true;
        try
        {
            await Shell.Current.GoToAsync(route, true,
                new ShellNavigationQueryParameters(parameters ?? new Dictionary<string, object>()));
        }
        finally
        {
            _navigating = false;
        }
    }

    /// <summary>
    /// Runs one navigation on the main thread after the ones before it have finished.
    /// </summary>
    private Task RunAsync(Func<Task> navigation) =>
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await _navigationLock.WaitAsync();
            try
            {
                await navigation();
            }
            finally
            {
                _navigationLock.Release();
            }
        });

    private void Run(string context, Func<Task> navigation) =>
        RunAsync(navigation).SafeFireAndForgetWithTypeLogging<Task>(context, _logger, e =>
        {
            _logger.LogError(e, "{Context} failed at {CurrentLocation}", context, CurrentLocation);
            _exceptionHandlerService.HandleThrownException(e);
        });

    /// <summary>
    /// A copy of the parameters with the selected market's MarketId added when they lack one.
    /// </summary>
    private Dictionary<string, object> WithSelectedMarket(IDictionary<string, object>? parameters)
    {
        var routeParameters = parameters is null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);

        if (_currentStack.Peek().SelectedMarketId is { } marketId)
        {
            routeParameters.TryAdd(QueryParameterNames.MarketId, marketId);
        }

        return routeParameters;
    }

    private bool RequiresUser(NavigationRoute navigationRoute) =>
        _navigationRouteManager.GetRootPageTypeForRoute(navigationRoute.Route) is not (RootPageType.Startup or RootPageType.Landing);

    private bool IsOnRootPage(RootPageType rootPageType) =>
        _navigationStacksByRootPage.TryGetValue(rootPageType, out var stack) && ReferenceEquals(stack, _currentStack);

    private static NavigationRoute NewRoute(string route, IDictionary<string, object>? parameters) =>
        new(route, true, parameters ?? new Dictionary<string, object>());

    private static Stack<NavigationRoute> StackFor<TKey>(Dictionary<TKey, Stack<NavigationRoute>> stacks, TKey key)
        where TKey : notnull
    {
        if (!stacks.TryGetValue(key, out var stack))
        {
            stack = new Stack<NavigationRoute>();
            stacks[key] = stack;
        }

        return stack;
    }
}

/*
 * Keeps the app's route registry and turns deep links into NavigationRoute values. The static maps
 * are filled by AddShellPage and AddTransientPage while services are registered, and every
 * instance shares them. Registration therefore has to finish before any lookup or check runs.
 * TryParseUriAndNavigationRoute checks the scheme and host, and ParseNavigationRoute then splits
 * the path from the query and types the known parameters. ThrowIfInvalidRoute and the tab and
 * root-page lookups match the resulting route against registered prefixes.
 */
namespace OblaDor.Maui.Services;


using Application.Common;
using Application.Enums;
using TabType = OblaDor.Maui.Application.Enums.TabType;
using Application.Navigation;

using CommunityToolkit.Maui;

using Exceptions;

using OblaDor.Maui.Core.Extensions;

using Enums;

using Interfaces;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

using ViewModels;
using Views;


public class NavigationRouteManager : INavigationRouteManager
{
    #region Fields

    /// <summary>
    /// Page model type to page type, filled only by AddTransientPage, which rejects a page model
    /// registered twice.
    /// </summary>
    private static readonly Dictionary<Type, Type> ViewModelToViewMappings = new();
    /// <summary>
    /// Page type to its relative route. Reverse lookups scan the values in turn, so each route
    /// string should belong to a single page.
    /// </summary>
    private static readonly Dictionary<Type, string> ViewTypeToRouteMappings = new();
    /// <summary>
    /// Absolute shell route paired with its is-tab flag, added by AddShellPage without a duplicate
    /// check. The prefix lookups use list order, so earlier entries win.
    /// </summary>
    private static readonly List<Tuple<string, bool>> ShellNavigationRoutes = new();
    /// <summary>
    /// Characters that would let a relative route carry a path separator, fragment or query string.
    /// </summary>
    private static readonly char[] InvalidRelativeRouteCharacters = new[] { '/', '#', '?', '&' };

    /// <summary>
    /// Query parameters listed here are parsed to a typed value. Any other name stays a plain
    /// string.
    /// </summary>
    private static readonly Dictionary<string, QueryParameter>
        NonStringQueryParametersByName = new()
        {
            { "MarketId", IntParameter }
        };

    /// <summary>
    /// Absolute route prefix for each bottom tab, used in both directions by the tab lookups below.
    /// </summary>
    private readonly Dictionary<TabType, string> _tabRoutesByType = new()
    {
        { TabType.Home, NavigationConstants.MarketHomeRouteAbsolutePath },
        { TabType.Search, NavigationConstants.MarketSearchRouteAbsolutePath },
        { TabType.Plan, NavigationConstants.MarketPlanRouteAbsolutePath },
        { TabType.Maps, NavigationConstants.MarketMapsRouteAbsolutePath },
        { TabType.More, NavigationConstants.MarketMoreRouteAbsolutePath },
    };

    private readonly Dictionary<RootPageType, string> _routesByRootPageType = new()
    {
        { RootPageType.Startup, NavigationConstants.StartupRouteAbsolutePath },
        { RootPageType.AllMarkets, NavigationConstants.AllMarketsRouteAbsolutePath },
        { RootPageType.Landing, NavigationConstants.LandingRouteAbsolutePath }
    };

    #endregion

    #region Helpers

    /// <summary>
    /// Each read builds a new int parameter. It only serves as a parser, and 0 is its placeholder
    /// value.
    /// </summary>
    static QueryParameter IntParameter => new QueryParameterInt(default, 0);
    static QueryParameter StringParameter => new QueryParameterString(default, string.Empty);

    #endregion


    /// <summary>
    /// Takes the first registered shell route that is a prefix of the route, then checks that each
    /// extra path segment is a registered transient route. For example, with "//home" registered,
    /// "//home/details/photo" leaves "/details/photo". That splits into "", "details" and "photo";
    /// the empty part is skipped, and the other two must appear in ViewTypeToRouteMappings.
    /// </summary>
    public void ThrowIfInvalidRoute(NavigationRoute navigationRoute)
    {
        // The match is on raw characters, not whole segments, so "//homes" also matches "//home"
        // and leaves "s" to be checked as a segment.
        var route = ShellNavigationRoutes.FirstOrDefault(nrt => navigationRoute.Route.StartsWith(nrt.Item1));

        if (route is null)
        {
            throw new InvalidDeepLinkException($"Could not find a Shell navigation route for {navigationRoute.Route}");
        }

        if (navigationRoute.Route.Length > route.Item1.Length)
        {
            // There are more path segments than what's in our registered route.
            var extraPath = navigationRoute.Route.Substring(route.Item1.Length,
                navigationRoute.Route.Length - route.Item1.Length);

            // Since these could be the same page type (home/olive_garden/aisle_10), throw if any segment
            // isn't a registered route.
            var segments = extraPath.Split('/');
            foreach (var segment in segments)
            {
                if (!string.IsNullOrEmpty(segment) && !IsRegisteredRoute(segment))
                {
                    throw new InvalidDeepLinkException($"No registered route exists for sub-node: {segment}");
                }
            }
        }
    }

    #region Registration

    /// <summary>
    /// Shell pages are registered as singletons and recorded as shell routes only, so
    /// GetRelativeRoute cannot resolve their page models.
    /// </summary>
    public static void AddShellPage<TBaseContentPage, TBasePageModel>(IServiceCollection services, string absoluteRoute, bool isTab)
        where TBaseContentPage : BaseContentPage<TBasePageModel>
        where TBasePageModel : BasePageModel
    {
        // Register the page and its view model as singletons.
        services.AddSingleton<TBaseContentPage>();
        services.AddSingleton<TBasePageModel>();
        ShellNavigationRoutes.Add(new Tuple<string, bool>(absoluteRoute, isTab));
    }

    public static void AddTransientPage<TBaseContentPage, TBasePageModel>(IServiceCollection services, string route)
        where TBaseContentPage : BaseContentPage<TBasePageModel>
        where TBasePageModel : BasePageModel
    {
        // Checked before any mapping is added, so a repeated page model leaves the maps unchanged.
        if (ViewModelToViewMappings.ContainsKey(typeof(TBasePageModel)))
        {
            throw new ArgumentException("view model already registered", typeof(TBasePageModel).FullName);
        }

        ViewModelToViewMappings.Add(typeof(TBasePageModel), typeof(TBaseContentPage));

        // Register with transient lifetime.
        services.AddTransient(typeof(TBaseContentPage));
        services.AddTransient(typeof(TBasePageModel));

        if (ViewTypeToRouteMappings.ContainsKey(typeof(TBaseContentPage)))
        {
            throw new ArgumentException("view already registered", typeof(TBaseContentPage).FullName);
        }

        ViewTypeToRouteMappings.Add(typeof(TBaseContentPage), route);

        // Tell MAUI Shell about the route, which will use the registered transient lifetime when resolving.
        Routing.RegisterRoute(route, typeof(TBaseContentPage));
    }

    #endregion

    /// <summary>
    /// Resolves the page model type to its page type, then the page type to its route. Each step
    /// throws when the mapping is missing.
    /// </summary>
    public string GetRelativeRoute<TBasePageModel>()
        where TBasePageModel : BasePageModel
    {
        if (!ViewModelToViewMappings.ContainsKey(typeof(TBasePageModel)))
        {
            throw new InvalidOperationException($"Unable to resolve page type for {typeof(TBasePageModel)} - " +
                                                $"please make sure that you injected it using {nameof(AddTransientPage)}.");
        }

        var viewType = ViewModelToViewMappings[typeof(TBasePageModel)];

        if (!ViewTypeToRouteMappings.TryGetValue(viewType, out var route))
        {
            throw new InvalidOperationException($"Unable to resolve route for page {viewType}.");
        }

        return route;
    }

    /// <summary>
    /// Only routes from AddTransientPage count here; shell routes are not included.
    /// </summary>
    public bool IsRegisteredRoute(string route)
    {
        return ViewTypeToRouteMappings.ContainsValue(route);
    }

    /// <summary>
    /// Reverse of GetRelativeRoute, found by scanning both maps. A missing entry yields a default
    /// pair whose Key is null, which is what the null checks detect.
    /// </summary>
    public Type GetPageModelTypeForRoute(string route)
    {
        var viewType = ViewTypeToRouteMappings.FirstOrDefault(kvp => kvp.Value == route).Key;

        if (viewType == null)
        {
            throw new NavigationException($"No view type is registered for route: {route}");
        }

        var viewModelType = ViewModelToViewMappings.FirstOrDefault(vm => vm.Value == viewType).Key;

        if (viewModelType == null)
        {
            throw new NavigationException($"No view model type is registered for view type: {viewType.FullName}");
        }

        return viewModelType;
    }

    /// <summary>
    /// SingleOrDefault throws if two tab routes are both prefixes of the route. When relative is
    /// set, the text after the last '/' is returned: "//maps" gives "maps". A route with no '/'
    /// gives null.
    /// </summary>
    public string? GetTabRoute(NavigationRoute navigationRoute, bool relative)
    {
        var route = ShellNavigationRoutes.SingleOrDefault(nrt => nrt.Item2 && navigationRoute.Route.StartsWith(nrt.Item1));

        if (route is null)
        {
            return null;
        }

        if (relative)
        {
            var index = route.Item1.LastIndexOf('/');
            if (index <= -1 || index >= route.Item1.Length) return null;

            return route.Item1.Substring(index + 1);
        }
        else
        {
            return route.Item1;
        }
    }

    /// <summary>
    /// The route is matched case-insensitively against each root prefix, and the first hit is
    /// returned. Null means the route is under no root page.
    /// </summary>
    public RootPageType? GetRootPageTypeForRoute(string route)
    {
        foreach (var (rootPageType, rootPageRoute) in _routesByRootPageType)
        {
            if (route.StartsWith(rootPageRoute, StringComparison.InvariantCultureIgnoreCase))
            {
                return rootPageType;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null for a root page type that has no route.
    /// </summary>
    public string? GetRouteForRootPageType(RootPageType rootPageType)
    {
        return _routesByRootPageType.GetValueOrDefault(rootPageType);
    }

    /// <summary>
    /// Matches the route case-insensitively against each tab prefix, so "//HOME/details" resolves
    /// to the tab whose route is "//home".
    /// </summary>
    public TabType? GetTabTypeForRoute(string route)
    {
        foreach (var (tabType, tabRoute) in _tabRoutesByType)
        {
            if (route.StartsWith(tabRoute, StringComparison.InvariantCultureIgnoreCase))
            {
                return tabType;
            }
        }

        return null;
    }

    public string? GetRouteForTabType(TabType tabType)
    {
        return _tabRoutesByType.GetValueOrDefault(tabType);
    }

    public void ThrowIfInvalidRelativeRoute(string relativeRoute)
    {
        // Uses the char overload of Contains, so "details?id=1" is rejected because of the '?'.
        if (InvalidRelativeRouteCharacters.Any(relativeRoute.Contains))
        {
            throw new NavigationException($"Relative route '{relativeRoute}' contains one or more invalid characters: {InvalidRelativeRouteCharacters.ToDebugString()}.");
        }
    }

    #region Helpers

    /// <summary>
    /// Returns false with a null route for browser schemes, so those links are left outside app
    /// navigation. Returns true with a parsed route for the app scheme on the app domain. A null or
    /// empty string throws ArgumentException, and an unparsable URI, any other scheme or a wrong
    /// host throws InvalidDeepLinkException.
    /// </summary>
    public bool TryParseUriAndNavigationRoute(string uriString, out Uri uri, out NavigationRoute? navigationRoute)
    {
        ArgumentException.ThrowIfNullOrEmpty(uriString);

        if (!Uri.TryCreate(uriString, UriKind.Absolute, out var parsedUri))
        {
            throw new InvalidDeepLinkException($"Could not parse absolute URI: {uriString}");
        }

        uri = parsedUri;

        if (NavigationConstants.BrowserAppSchemes.Contains(uri.Scheme))
        {
            navigationRoute = null;
            return false;
        }

        if (uri.Scheme != NavigationConstants.MobileAppScheme)
        {
            throw new InvalidDeepLinkException($"scheme not supported: {uri.Scheme}");
        }

        if (uri.Host != NavigationConstants.MobileAppDomain)
        {
            throw new InvalidDeepLinkException($"invalid host: {uri.Host}");
        }

        // PathAndQuery already starts with '/', so the prefix makes the route absolute in shell
        // form. With the app domain as host, a path and query of "/home?MarketId=5" becomes
        // "//home?MarketId=5".
        navigationRoute = ParseNavigationRoute(new(@$"/{uri.PathAndQuery}", UriKind.Relative), false);
        return true;
    }

    /// <summary>
    /// Splits the URI at '?' into the route and an optional query. A second '?' gives three parts
    /// and throws. The route keeps the given alreadyNavigated flag.
    /// </summary>
    private NavigationRoute ParseNavigationRoute(Uri relativeUri, bool alreadyNavigated)
    {
        if (relativeUri.IsAbsoluteUri)
        {
            throw new InvalidNavigationRouteException($"URI is not relative: {relativeUri}");
        }

        ShellNavigationQueryParameters queryParameters = new();

        string[] fragments = relativeUri.OriginalString.Split('?');

        int count = fragments.Count();

        if (count > 2 || count < 1)
        {
            throw new InvalidNavigationRouteException($"Invalid deep link detected: {relativeUri.OriginalString}");
        }

        if (count > 1)
        {
            // Decodes percent-escapes. Repeated names are joined with commas, so "a=1&a=2" gives
            // "1,2", and entries with no name come back under a null key, which is skipped below.
            var nameValueCollection = System.Web.HttpUtility.ParseQueryString(fragments[1]);

            foreach (var param in nameValueCollection.AllKeys)
            {
                if (param is not null)
                {
                    var value = nameValueCollection[param];

                    if (value is not null)
                    {
                        if (!NonStringQueryParametersByName.TryGetValue(param, out QueryParameter? queryParameter))
                        {
                            // The query parameter is a string type by default.
                            queryParameters.Add(param, value);
                        }
                        else
                        {
                            // Parse the query parameter based on its type.
                            var parsedQueryParameter = queryParameter.Parse(param, value);
                            // The parser may return a different name than the key it was given, so
                            // the returned name is the one stored.
                            queryParameters.Add(parsedQueryParameter.Name.ToString(), parsedQueryParameter.Value);
                        }
                    }
                }
            }
        }

        // Everything before the '?' becomes the route path. A route with no query gets an empty
        // parameter set.
        return new NavigationRoute(fragments[0], alreadyNavigated, queryParameters);
    }

    #endregion
}

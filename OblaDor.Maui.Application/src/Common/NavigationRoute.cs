/*
 * Describes a navigation destination as a route path plus a parameter dictionary. From these it
 * derives the selected market id, the tab whose absolute path starts the route, and a URI string
 * with the parameters appended as a query. Equality compares the path and the parameter entries.
 * AlreadyNavigated and PendingNavigationRoute are mutable values carried along with the route but
 * ignored by Equals and GetHashCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Extensions;

namespace OblaDor.Maui.Application.Common;

public class NavigationRoute
{
    public string Route { get; }
    public IDictionary<string, object> RouteParameters { get; }

    public int? SelectedMarketId
    {
        get
        {
            // Returns null when there is no MarketId key; a stored value must be a boxed int, or
            // the unboxing cast throws.
            if (!RouteParameters.ContainsKey("MarketId"))
                return null;
            return (int)RouteParameters["MarketId"];
        }
    }

    // ReSharper disable once UnusedMember.Local
    public TabType? SelectedTab
    {
        get
        {
            TabType? selectedTab;
            // The prefixes are tested in this order and the first match wins; for example, a route
            // starting with the home path yields Home, and a route matching none of them yields
            // null.
            if (Route.StartsWith(NavigationConstants.MarketHomeRouteAbsolutePath))
            {
                selectedTab = TabType.Home;
            }
            else if (Route.StartsWith(NavigationConstants.MarketSearchRouteAbsolutePath))
            {
                selectedTab = TabType.Search;
            }
            else if (Route.StartsWith(NavigationConstants.MarketPlanRouteAbsolutePath))
            {
                selectedTab = TabType.Plan;
            }
            else if (Route.StartsWith(NavigationConstants.MarketMapsRouteAbsolutePath))
            {
                selectedTab = TabType.Maps;
            }
            else if (Route.StartsWith(NavigationConstants.MarketMoreRouteAbsolutePath))
            {
                selectedTab = TabType.More;
            }
            else
            {
                selectedTab = null;
            }

            return selectedTab;
        }
    }

    public bool AlreadyNavigated { get; set; }

    /// <summary>
    /// A deep link waiting for sign-in, carried on the landing route; excluded from Equals.
    /// </summary>
    public NavigationRoute? PendingNavigationRoute { get; set; }

    public NavigationRoute(string route, bool alreadyNavigated, IDictionary<string, object>? routeParameters)
    {
        // A null route or a null parameter dictionary throws ArgumentNullException.
        ArgumentNullException.ThrowIfNull(route);
        ArgumentNullException.ThrowIfNull(routeParameters);

        Route = route;
        RouteParameters = routeParameters ?? new Dictionary<string, object>();
        AlreadyNavigated = alreadyNavigated;
    }

    /// <summary>
    /// Builds the dictionary from name and value tuples through ToParametersDictionary; with no
    /// tuples the params array is empty.
    /// </summary>
    public NavigationRoute(string route, bool alreadyNavigated, params Tuple<string, object>[] routeParameterTuples)
        : this(route, alreadyNavigated, routeParameterTuples.ToParametersDictionary()) { }

    public override bool Equals(object? obj)
    {
        if (obj is not NavigationRoute other)
            return false;

        return Route.Equals(other.Route) &&
               this.EqualsRouteParameters(other.RouteParameters);
    }

    // ReSharper disable once UnusedMethodReturnValue.Global
    public bool EqualsRouteParameters(IDictionary<string, object> otherRouteParameters)
    {
        // Equal counts plus an empty set difference of key and value pairs means both dictionaries
        // hold the same entries; values are compared with their own Equals, so {MarketId: 5}
        // matches {MarketId: 5} but not {MarketId: 6}.
        return RouteParameters.Count == otherRouteParameters.Count && !RouteParameters.Except(otherRouteParameters).Any();
    }

    /// <summary>
    /// Uses only the path and the parameter count, which routes that are equal always share.
    /// </summary>
    public override int GetHashCode() => Route.GetHashCode() + RouteParameters.Count;

    public override string ToString() => $"Route: {Route} RouteParameters: {RouteParameters.ToDebugString()}";

    /// <summary>
    /// Full URI path string with query paramters included if supplied.
    /// </summary>
    public string ToUriString()
    {
        return Route + RouteParameters.ToQueryString();
    }
}

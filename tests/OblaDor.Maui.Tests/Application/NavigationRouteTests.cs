/*
 * Unit tests of NavigationRoute. They check how the selected tab comes from the route's tab
 * prefix, how the market id is read from the parameters, how the route renders as a URI with a
 * query string, and what takes part in equality.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Navigation;

namespace OblaDor.Maui.Tests.Application;

public class NavigationRouteTests
{
    [Theory]
    [InlineData(NavigationConstants.MarketHomeRouteAbsolutePath, TabType.Home)]
    [InlineData(NavigationConstants.MarketPlanRouteAbsolutePath + "/" + NavigationConstants.ExhibitorProfileRoute, TabType.Plan)]
    [InlineData(NavigationConstants.MarketMoreRouteAbsolutePath, TabType.More)]
    public void The_selected_tab_follows_the_routes_tab_prefix(string route, TabType tab)
    {
        // The plan case adds the exhibitor profile route after the prefix, which shows that the
        // prefix alone picks the tab.
        Assert.Equal(tab, new NavigationRoute(route, false, new Dictionary<string, object>()).SelectedTab);
    }

    [Fact]
    public void A_route_outside_the_market_has_no_tab_and_no_market()
    {
        // The all-markets route has no tab prefix and no MarketId parameter, so both derived
        // values are null.
        var route = new NavigationRoute(NavigationConstants.AllMarketsRouteAbsolutePath, false, new Dictionary<string, object>());

        Assert.Null(route.SelectedTab);
        Assert.Null(route.SelectedMarketId);
    }

    [Fact]
    public void Parameters_give_the_selected_market_and_the_uri_query_and_take_part_in_equality()
    {
        // Parameters can also be given as name and value tuples instead of a dictionary.
        var route = new NavigationRoute(NavigationConstants.MarketHomeRouteAbsolutePath, false,
            Tuple.Create("MarketId", (object)7), Tuple.Create("ExhibitorId", (object)"ex-1"));

        Assert.Equal(7, route.SelectedMarketId);
        Assert.StartsWith("//market/home?", route.ToUriString());
        Assert.Contains("MarketId=7", route.ToUriString());
        Assert.Contains("ExhibitorId=ex-1", route.ToUriString());
        // These routes are equal although the bool flag and the parameter order differ, so
        // equality compares the route and the parameter values only.
        Assert.Equal(route, new NavigationRoute(route.Route, true, new Dictionary<string, object> { ["ExhibitorId"] = "ex-1", ["MarketId"] = 7 }));
        // These are not equal because MarketId is the string "7" and not the int 7, so parameter
        // values are compared by type as well.
        Assert.NotEqual(route, new NavigationRoute(route.Route, false, new Dictionary<string, object> { ["MarketId"] = "7", ["ExhibitorId"] = "ex-1" }));
    }
}

/*
 * Checks how app links become navigation routes and how pages receive their parameters. The first
 * test calls INavigationRouteManager directly: parsing turns a link into an absolute route with
 * typed parameters, and ThrowIfInvalidRoute then separately checks that the route is registered.
 * The second test drives the running app with EnterMarket, an incoming app link and Push, then
 * reads the parameters from both the view models and the app state.
 */
using MauiPlatform;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;

namespace OblaDor.Maui.Tests.App;

public class NavigationTests(StandInServerFixture server) : AppTest(server)
{
    [Fact]
    public async Task An_app_link_becomes_a_registered_route_with_typed_parameters_and_others_are_refused()
    {
        await PageAsync<LandingPage>();
        var routes = Services.GetRequiredService<INavigationRouteManager>();

        Assert.True(routes.TryParseUriAndNavigationRoute(
            "oblador://app/market/plan/marketplanschedule?MarketId=101&MarketPlanItemId=mpi-7&BrandId=5001", out _, out var route));
        Assert.Equal("//market/plan/marketplanschedule", route!.Route);
        // MarketId is converted to the int 101, while BrandId "5001" stays a string even though it
        // is numeric.
        Assert.Equal(new Dictionary<string, object> { ["MarketId"] = 101, ["MarketPlanItemId"] = "mpi-7", ["BrandId"] = "5001" }, route.RouteParameters);
        routes.ThrowIfInvalidRoute(route);

        // Parsing succeeds for a page that does not exist; only ThrowIfInvalidRoute rejects it, so
        // callers need both steps.
        Assert.True(routes.TryParseUriAndNavigationRoute("oblador://app/market/home/nosuchpage", out _, out var unknown));
        Assert.Throws<InvalidDeepLinkException>(() => routes.ThrowIfInvalidRoute(unknown!));
        // A MarketId that is not a number fails during parsing itself, with the same exception
        // type.
        Assert.Throws<InvalidDeepLinkException>(() => routes.TryParseUriAndNavigationRoute("oblador://app/market/home?MarketId=abc", out _, out _));
        Assert.Throws<InvalidDeepLinkException>(() => routes.TryParseUriAndNavigationRoute("other://app/market/home", out _, out _));
        // A link in the app's scheme but with a bad route or the wrong scheme throws, while an
        // ordinary web link is simply declined with false.
        Assert.False(routes.TryParseUriAndNavigationRoute("https://markets.example/support", out _, out _));
    }

    [Fact]
    public async Task Pushed_pages_receive_their_parameters_through_the_query_and_through_the_app_state()
    {
        // A user of its own: the pages write the user's activities, which the data tests would count.
        await SignInAsync(new("navigation-user", "Nav", "User", "nav@example.com", ""));
        await PageAsync<AllMarketsPage>();
        var navigation = Services.GetRequiredService<IAppNavigation>();
        // Opens market 101 directly through navigation, without going through the markets list.
        await OnLoop(() => { navigation.EnterMarket(101, TabType.Home); return true; });
        await PageAsync<MarketHomeTabPage>();
        // The home tab has synced the market and read its brand names.
        await UntilAsync(() => Services.GetRequiredService<IBrandService>().BrandNames.ContainsKey("brand-101-2"));

        // The link arrives through the platform host, as an incoming app link would, while the
        // market is open.
        await MauiPlatformHost.SendAppLinkAsync(new Uri("oblador://app/market/home/exhibitorprofile?MarketId=101&ExhibitorId=exh-101-1&BrandId=brand-101-2"));
        var profile = (ExhibitorProfilePageModel)(await PageAsync<ExhibitorProfilePage>()).BindingContext;
        // The brand name comes from the brand names loaded above, which is why the test waits for
        // them before sending the link.
        Assert.Equal(("brand-101-2", "Aurora Studio", "Aurora Home Furnishings"), (profile.BrandId, profile.BrandName, profile.ExhibitorName));
        var appState = Services.GetRequiredService<IAppStateManager>().AppState;
        Assert.Equal("//market/home/exhibitorprofile", appState.NavigationRoute.Route);
        Assert.Equal("brand-101-2", appState.NavigationRoute.RouteParameters["BrandId"]);

        await OnLoop(() =>
        {
            // Only ExhibitorId and ExhibitorName are passed; the view model's MarketId of 101 has
            // to come from the app state.
            navigation.Push<ExploreLinesViewModel>(new Dictionary<string, object> { ["ExhibitorId"] = "exh-101-1", ["ExhibitorName"] = "Aurora" });
            return true;
        });
        var lines = (ExploreLinesViewModel)(await PageAsync<ExploreLinesPage>()).BindingContext;
        Assert.Equal(("exh-101-1", 101), (lines.ExhibitorId, lines.MarketId));
        // The pushed page's route is appended to the profile's route in the app state.
        Assert.Equal("//market/home/exhibitorprofile/exhibitorlines", Services.GetRequiredService<IAppStateManager>().AppState.NavigationRoute.Route);
    }
}

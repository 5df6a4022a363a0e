/*
 * Checks market 101's Maps tab. The tab must load its channel's map URL into a WebView with the
 * expected cookies and map service configuration. Tapping a placemark opens the exhibitor details
 * drawer, whose add action writes a market plan item for the user. The second test reaches the
 * Maps tab for the first time through an exhibitor profile's location action, and checks that the
 * map is still built.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Controls;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Platforms.Android.Services;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;

namespace OblaDor.Maui.Tests.App;

/// <summary>The Maps tab of market 101 (channel "lvm") and its exhibitor details drawer.</summary>
public class MarketMapsTests(StandInServerFixture server) : AppTest(server)
{
    [Fact]
    public async Task The_maps_tab_shows_its_channels_map_and_a_placemark_opens_the_exhibitor_which_is_added_to_the_plan()
    {
        await PageAsync<LandingPage>();
        await SignInAsync();
        var markets = (AllMarketsPageModel)(await PageAsync<AllMarketsPage>()).BindingContext;
        var market = await UntilAsync(() => markets.MarketCards?.FirstOrDefault(m => m.MarketId == 101));
        await OnLoop(() => { markets.GoToMarketCommand.Execute(market); return true; });
        await PageAsync<MarketHomeTabPage>();
        await OnLoop(() => { Services.GetRequiredService<IAppNavigation>().SwitchTabs(TabType.Maps); return true; });
        var page = await PageAsync<MarketMapsTabPage>();

        // The map WebView is added to mapContainerGrid after the page shows, so it is polled for.
        var map = await UntilAsync(() => page.FindByName<Grid>("mapContainerGrid").Children.OfType<WebView>().SingleOrDefault());
        var url = new Uri(((UrlWebViewSource)map.Source).Url);
        Assert.Equal("https://www.show-west.example/Market-Map", url.ToString());
        // Exactly these two cookie names must be set for the map URL, in this order.
        Assert.Equal(["mauiAppMap", "GDPRConsentCookieValue"], map.Cookies.GetCookies(url).Select(c => c.Name));
        var mapService = (MapService)Services.GetRequiredService<IMapService>();
        // The whole Configuration tuple is compared; it is polled because the map service fills it
        // after the map loads.
        Assert.Equal(("stand-in-token-lvm", false), await UntilAsync(() => mapService.Configuration));

        // The seed plan holds Aurora (A|1|A-110); Birch & Bloom Gifts (B|3|B-310) is not on it.
        await OnLoop(() => page.ViewModel.PlacemarkClickedCommand.ExecuteAsync(new PlacemarkClickEventArgs { Location = "B|3|B-310" }));
        // The location "B|3|B-310" resolves to exhibitor exh-101-2 with building B, floor 3 and
        // room B-310, as the next assertion checks field by field.
        var details = (await PageAsync<MapExhibitorDetailsPage>()).ViewModel;
        var shown = await UntilAsync(() => details.ExhibitorDetails);
        Assert.Equal(("exh-101-2", "Birch & Bloom Gifts", "B", "3", "B-310"), (shown.Id, shown.Name, shown.Building, shown.Floor, shown.RoomId));
        Assert.False(details.HasMarketPlan);

        await OnLoop(() => { details.AddExhibitorToPlanCommand.Execute(null); return true; });

        // HasMarketPlan and the repository item are checked right after the command, with no
        // polling. The add must have finished within that call.
        Assert.True(details.HasMarketPlan);
        Assert.NotNull(Services.GetRequiredService<IMarketPlanRepository>().GetMarketPlanItem(TestUser.Id, 101, "exh-101-2"));
        await Task.Delay(1500); // the drawer's opening animations end before the app stops (else they throw into the next test)
    }

    [Fact]
    public async Task The_maps_tab_first_reached_through_an_exhibitors_location_shows_its_channels_map()
    {
        await EnterMarket101Async();
        // Pushing the profile with MarketId and ExhibitorId opens it directly, with no tab visited
        // in between.
        await OnLoop(() => { Services.GetRequiredService<IAppNavigation>().Push<ExhibitorProfilePageModel>(new Dictionary<string, object> { { "MarketId", 101 }, { "ExhibitorId", "exh-101-1" } }); return true; });
        var profile = (ExhibitorProfilePageModel)(await PageAsync<ExhibitorProfilePage>()).BindingContext;
        // The exhibitor name appears once the profile has loaded.
        await UntilAsync(() => profile.ExhibitorName);

        await OnLoop(() => { profile.NavigateToExhibitorLocationCommand.Execute(null); return true; });
        await PageAsync<MapExhibitorDetailsPage>();

        // CurrentPage is now the details drawer, so the Maps tab page is reached through the
        // shell's current content instead.
        var page = await OnLoop(() => (MarketMapsTabPage)((IShellContentController)Shell.Current.CurrentItem.CurrentItem.CurrentItem).Page);
        await UntilAsync(() => page.FindByName<Grid>("mapContainerGrid").Children.OfType<WebView>().SingleOrDefault());
    }
}

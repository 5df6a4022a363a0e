using MauiPlatform;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using OneSignalSDK.DotNet;

namespace OblaDor.Maui.Tests.App;

public class AppLinkTests(StandInServerFixture server) : AppTest(server)
{
    /// <summary>
    /// Signing in and entering market 101 first puts its exhibitors on the phone. Publishing
    /// UserChangedNotification with a null user then signs out, which brings back LandingPage.
    /// </summary>
    [Fact]
    public async Task An_exhibitor_link_while_signed_out_opens_that_profile_in_its_market_after_sign_in()
    {
        // The market's exhibitors are on the phone from an earlier visit; then the user signed out.
        await SignInAsync();
        var markets = await PageAsync<AllMarketsPage>();
        await UntilAsync(() => ((AllMarketsPageModel)markets.BindingContext).MarketCards is { Count: 2 });
        await MauiPlatformHost.Invoke(() => Services.GetRequiredService<IAppNavigation>().EnterMarket(101, TabType.Home));
        var home = await PageAsync<MarketHomeTabPage>();
        await UntilAsync(() => home.ViewModel.MarketContentBlocks is { Count: 5 } && !home.ViewModel.IsRefreshing);
        await OnLoop(() => Services.GetRequiredService<IMediator>().Publish(new UserChangedNotification(null, null)));
        await PageAsync<LandingPage>();

        // IdleAsync lets the UI loop finish handling the link before the check. The link must not
        // leave LandingPage while no one is signed in.
        await MauiPlatformHost.SendAppLinkAsync(new Uri("oblador://app/market/home/exhibitorprofile?MarketId=101&ExhibitorId=exh-101-2"));
        await MauiPlatformHost.IdleAsync();
        Assert.IsType<LandingPage>(await OnLoop(() => Shell.Current.CurrentPage));

        // After sign-in, the held link opens exh-101-2 and also makes 101 the selected market in
        // the navigation route.
        await SignInAsync();
        var profile = (ExhibitorProfilePageModel)(await PageAsync<ExhibitorProfilePage>()).BindingContext;
        Assert.Equal("exh-101-2", profile.ExhibitorId);
        Assert.Equal("Birch & Bloom Gifts", profile.ExhibitorName);
        Assert.Equal(101, Services.GetRequiredService<IAppStateManager>().AppState!.NavigationRoute.SelectedMarketId);
    }

    /// <summary>
    /// On a fresh phone, market 102's data only arrives after sign-in. The search tab must still
    /// fill with brands, and no "No market found" alert may be raised.
    /// </summary>
    [Fact]
    public async Task A_search_link_on_a_fresh_phone_shows_that_markets_brands_after_sign_in()
    {
        await PageAsync<LandingPage>();
        await MauiPlatformHost.SendAppLinkAsync(new Uri("oblador://app/market/search?MarketId=102"));
        await SignInAsync();

        var search = (await PageAsync<MarketSearchTabPage>()).ViewModel;
        await UntilAsync(() => search.BrandCards.Count > 0);
        Assert.DoesNotContain(Recorded.Alerts, a => a.Contains("No market found"));
    }

    /// <summary>
    /// exh-101-99 is an exhibitor the market lacks. The user stays signed in and lands on
    /// AllMarketsPage instead of a profile.
    /// </summary>
    [Fact]
    public async Task A_link_to_an_unknown_exhibitor_on_a_fresh_phone_leaves_the_user_on_all_markets_after_sign_in()
    {
        await PageAsync<LandingPage>();
        await MauiPlatformHost.SendAppLinkAsync(new Uri("oblador://app/market/home/exhibitorprofile?MarketId=101&ExhibitorId=exh-101-99"));
        await SignInAsync();

        await PageAsync<AllMarketsPage>();
        Assert.Equal(TestUser, Services.GetRequiredService<IAppStateManager>().AppState!.User);
    }

    [Fact]
    public async Task Pushed_web_links_open_outside_the_app_in_app_web_links_in_the_embedded_browser_and_unknown_routes_are_refused()
    {
        await SignInAsync();
        var markets = await PageAsync<AllMarketsPage>();
        await UntilAsync(() => ((AllMarketsPageModel)markets.BindingContext).MarketCards is { Count: 2 });

        // An https URI from a notification click is handed to the launcher, which
        // Recorded.Launched records.
        await OnLoop(() => OneSignal.Notifications.RaiseClicked("https://lasvegasmarket.example/shuttles"));
        await UntilAsync(() => Recorded.Launched.Contains(new Uri("https://lasvegasmarket.example/shuttles")));

        // Neither the unknown app-link path nor the unknown notification path may navigate. After
        // IdleAsync the shell still shows AllMarketsPage.
        await MauiPlatformHost.SendAppLinkAsync(new Uri("oblador://app/nosuchpage?MarketId=101"));
        await OnLoop(() => OneSignal.Notifications.RaiseClicked("oblador://app/market/home/nosuchpage?MarketId=101"));
        await MauiPlatformHost.IdleAsync();
        Assert.IsType<AllMarketsPage>(await OnLoop(() => Shell.Current.CurrentPage));

        await MauiPlatformHost.Invoke(() => Services.GetRequiredService<IAppNavigation>().EnterMarket(101, TabType.Home));
        var home = await PageAsync<MarketHomeTabPage>();
        // UntilAsync keeps polling until a BigImage block exists, then returns it.
        var news = await UntilAsync(() => home.ViewModel.MarketContentBlocks?.FirstOrDefault(b => b.Type == MarketContentBlockType.BigImage));
        await OnLoop(() => home.ViewModel.GoToUriCommand.ExecuteAsync(news.MarketContentBlockUri));
        var browser = (EmbeddedBrowserPageModel)(await PageAsync<EmbeddedBrowserPage>()).BindingContext;
        Assert.Equal("https://lasvegasmarket.example/news", await UntilAsync(() => browser.Url));

        // Going back from the embedded browser must return to the market's Home tab it was opened
        // from.
        await MauiPlatformHost.Invoke(() => browser.BackButtonCommand.Execute(null));
        await PageAsync<MarketHomeTabPage>();
    }
}

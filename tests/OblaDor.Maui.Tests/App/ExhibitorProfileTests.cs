using System.Reflection;
using MauiPlatform;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;

namespace OblaDor.Maui.Tests.App;

/// <summary>The exhibitor profile and what it opens, on exhibitors of market 101 of the seed.</summary>
public class ExhibitorProfileTests(StandInServerFixture server) : AppTest(server)
{
    // A user of its own: what these tests write reaches the stand-in server, where other tests read test-user-1's plan.
    private static readonly User Visitor = new("visitor-user", "Visitor", "User", "visitor-user@example.com", "");

    private static Task Do(Action action) => OnLoop(() => { action(); return true; });

    private async Task<MarketHomeTabViewModel> HomeAsync()
    {
        await SignInAsync(Visitor);
        var markets = (AllMarketsPageModel)(await PageAsync<AllMarketsPage>()).BindingContext;
        var card = await UntilAsync(() => markets.MarketCards?.FirstOrDefault(c => c.MarketId == 101));
        await Do(() => markets.GoToMarketCommand.Execute(card));
        var home = (MarketHomeTabViewModel)(await PageAsync<MarketHomeTabPage>()).BindingContext;
        // The featured tiles show once the market's data is synced (the brand names are read then too).
        await UntilAsync(() => home.MarketContentBlocks?.Any(b => b.FeaturedTiles.Count > 0));
        return home;
    }

    [Fact]
    public async Task An_exhibitor_opened_from_home_shows_its_brand_summary_is_checked_in_once_and_shows_three_saved_products()
    {
        var home = await HomeAsync();
        var tile = await OnLoop(() => home.MarketContentBlocks!.SelectMany(b => b.FeaturedTiles).First(t => t.ExhibitorId == "exh-101-1"));
        await Do(() => home.GoToFeaturedContentCommand.Execute(tile));
        var profile = (await PageAsync<ExhibitorProfilePage>()).ViewModel;

        // exh-101-1 shows two lines besides its own brand; this user has no plan yet.
        await UntilAsync(() => profile.BrandCount > 0);
        Assert.Equal(("Aurora Home Furnishings", "A-110", 2, 0, false), (profile.ExhibitorName, profile.Location, profile.BrandCount, profile.BrandsOnMarketPlanCount, profile.IsExhibitorOnMarketPlan));

        await Do(() => profile.MarkAsVisitedCommand.Execute(null));
        await Do(() => profile.MarkAsVisitedCommand.Execute(null));

        // A second check-in would have been refused by ActivityService with an alert.
        Assert.True(profile.IsVisited);
        Assert.Empty(Recorded.Alerts);
        var item = Services.GetRequiredService<IMarketPlanService>().GetMarketPlanItemDataModel(Visitor.Id, 101, "exh-101-1")!.MarketPlanItem;
        Assert.NotNull(Services.GetRequiredService<IActivityRepository>().GetActivity(Visitor.Id, 101, item.MetaId, ActivityType.ManualCheckin));

        // Four products saved meanwhile, and a line added on Explore Lines: the profile shows both on return.
        foreach (var sku in new[] { "S1", "S2", "S3", "S4" })
        {
            await OnLoop(() => Services.GetRequiredService<IProductScanService>().SaveProductScan(101, Visitor.Id, "exh-101-1", new Product { sku = sku, name = sku }));
        }
        await Do(() => profile.ShowroomLinesTappedCommand.Execute(null));
        var lines = (await PageAsync<ExploreLinesPage>()).ViewModel;
        var sisters = await UntilAsync(() => lines.Brands?.FirstOrDefault(b => b.BrandName == "3 Sisters Home"));
        await Do(() => lines.AddBrandToPlanCommand.Execute(sisters));
        await Do(() => lines.NavigateBackCommand.Execute(null));
        await UntilAsync(() => Shell.Current.CurrentPage is ExhibitorProfilePage && profile.BrandsOnMarketPlanCount == 1);
        Assert.Equal((4, 3), (profile.ProductCount, profile.Products.Count));
    }

    [Fact]
    public async Task A_linked_profile_names_its_brand_refuses_an_empty_note_saves_one_and_opens_its_contacts_and_map()
    {
        await HomeAsync();
        await MauiPlatformHost.SendAppLinkAsync(new Uri("oblador://app/market/home/exhibitorprofile?MarketId=101&ExhibitorId=exh-101-2&BrandId=brand-101-5"));
        var profile = (await PageAsync<ExhibitorProfilePage>()).ViewModel;
        Assert.Equal(("Bloom Candle Works", false), (profile.BrandName, profile.IsBrandOnMarketPlan));

        await Do(() => profile.OpenShowroomNotesCommand.Execute(null));
        var popup = await PageAsync<ShowroomNotesPopup>();
        var notes = popup.ViewModel;
        // The user taps once the drawer has slid up (Drawer.Open animates its panel to 0).
        var panel = (Border)typeof(Drawer<ShowroomNotesViewModel>).GetField("drawerContent", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(popup)!;
        await UntilAsync(() => panel.TranslationY == 0 && panel.HeightRequest > 0);
        // A short drag down follows the finger (each update gives the total since the drag began) and, let go, the drawer stays.
        var pan = (IPanGestureController)panel.GestureRecognizers.OfType<PanGestureRecognizer>().Single();
        Assert.Equal(90, await OnLoop(() => { pan.SendPanStarted(panel, 1); pan.SendPan(panel, 0, 30, 1); pan.SendPan(panel, 0, 60, 1); pan.SendPan(panel, 0, 90, 1); return panel.TranslationY; }));
        await OnLoop(() => { pan.SendPanCompleted(panel, 1); return true; });
        await UntilAsync(() => panel.TranslationY == 0 && Shell.Current.CurrentPage == popup);
        await Do(() => notes.AddNoteCommand.Execute(null));
        Assert.Contains(Recorded.Alerts, a => a.Contains("Note is required"));
        Recorded.Alerts.Clear();
        await Do(() => { notes.Note = "Ask about lead times"; notes.AddNoteCommand.Execute(null); });
        await UntilAsync(() => Shell.Current.CurrentPage is ExhibitorProfilePage && profile.HasShowroomNotes);
        var item = Services.GetRequiredService<IMarketPlanService>().GetMarketPlanItemDataModel(Visitor.Id, 101, "exh-101-2")!.MarketPlanItem;
        Assert.Equal("Ask about lead times", item.notes.Single().value);
        // Off the plan, the exhibitor's note goes with its plan item.
        await Do(() => profile.ToggleExhibitorPlanCommand.Execute(null));
        await UntilAsync(() => !profile.IsExhibitorOnMarketPlan);
        Assert.False(profile.HasShowroomNotes);

        await OnLoop(async () =>
        {
            await profile.TapEmailAddressCommand.ExecuteAsync(null);
            await profile.TapPhoneCommand.ExecuteAsync(null);
            await profile.TapWebsiteCommand.ExecuteAsync(null);
        });
        Assert.Equal(["sales@birchbloomgifts.example"], Recorded.Emails.Single().To);
        Assert.Equal(["+1 555 0100"], Recorded.Dialed);
        await UntilAsync(() => Recorded.Launched.SingleOrDefault(u => u.Host == "birchbloomgifts.example"));

        await Do(() => profile.NavigateToExhibitorLocationCommand.Execute(null));
        await UntilAsync(() => Shell.Current.CurrentState.Location.OriginalString.StartsWith("//market/maps"));
        Assert.Empty(Recorded.Alerts);
    }
}

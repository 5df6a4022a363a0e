/*
 * Checks market 101's Home tab. It must show the market's five home blocks in sort order, all in
 * the HomeTab area. Each block must map through MarketContentBlockTemplateSelector to its own
 * template resource. A featured exhibitor tile must be added to the plan. The test uses the
 * Planner user so the plan change stays out of test-user-1's seed plan.
 */
using MauiPlatform;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Selectors;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;

namespace OblaDor.Maui.Tests.App;

public class MarketContentBlockTests(StandInServerFixture server) : AppTest(server)
{
    /// <summary>A user of its own, so the exhibitor it adds stays out of test-user-1's seed plan.</summary>
    private static readonly User Planner = new("test-user-11", "Plan", "Ner", "planner@example.com", "");

    [Fact]
    public async Task Home_lists_the_markets_home_blocks_in_sort_order_with_their_templates_and_adds_a_featured_exhibitor_to_the_plan()
    {
        await SignInAsync(Planner);
        var markets = await PageAsync<AllMarketsPage>();
        await UntilAsync(() => ((AllMarketsPageModel)markets.BindingContext).MarketCards is { Count: 2 });
        await MauiPlatformHost.Invoke(() => Services.GetRequiredService<IAppNavigation>().EnterMarket(101, TabType.Home));
        var page = await PageAsync<MarketHomeTabPage>();

        // The list is copied once it holds five blocks, so the assertions below read a fixed
        // snapshot.
        var blocks = await UntilAsync(() => page.ViewModel.MarketContentBlocks is { Count: 5 } b ? b.ToList() : null);
        Assert.Equal([MarketContentBlockType.MarketPlan, MarketContentBlockType.FeaturedContent, MarketContentBlockType.IconPresets,
            MarketContentBlockType.BigImage, MarketContentBlockType.MarketPlanCta], blocks.Select(b => b.Type));
        Assert.All(blocks, b => Assert.Equal(MarketContentBlockArea.HomeTab, b.Area));
        var selector = (MarketContentBlockTemplateSelector)page.Resources["MarketContentBlockTemplateSelector"];
        // For each block, this finds the page resource key whose value is the template the
        // selector returns, so the assertion compares key names.
        Assert.Equal(["MarketPlansTemplate", "FeaturedContentTemplate", "IconPresetsTemplate", "BigImageTemplate", "MarketPlanCtaTemplate"],
            blocks.Select(b => page.Resources.Keys.Single(k => page.Resources[k] == selector.SelectTemplate(b, page))));

        // Index 1 is the FeaturedContent block, per the order asserted above.
        var tile = blocks[1].FeaturedTiles.Single(t => t.ExhibitorId == "exh-101-2");
        Assert.False(tile.IsAddedToPlan);
        await MauiPlatformHost.Invoke(() => page.ViewModel.AddFeaturedContentToPlanCommand.Execute(tile));
        // IsAddedToPlan is polled, because the tile may update after the command returns.
        await UntilAsync(() => tile.IsAddedToPlan);
    }
}

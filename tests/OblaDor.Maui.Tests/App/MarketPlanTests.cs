/*
 * Checks market 101's Plan tab. Exhibitors are added through AddMarketPlanPage, the list is sorted
 * four ways and searched, and an item is marked visited twice. An item is also moved to another
 * day on the schedule and then removed through the more-actions page after a confirmed alert.
 * OpenPlanTabAsync signs in test-user-1 and opens the tab. Do runs an action on the UI loop. Cards
 * and Names flatten lists whose entries may be building-and-floor groups.
 */
using System.Collections;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;

namespace OblaDor.Maui.Tests.App;

/// <summary>The Plan tab of market 101, whose seed plan holds Aurora Home Furnishings (A, floor 1).</summary>
public class MarketPlanTests(StandInServerFixture server) : AppTest(server)
{
    [Fact]
    public async Task Exhibitors_added_to_the_plan_are_listed_in_each_sort_order_and_searched_by_name()
    {
        var plan = await OpenPlanTabAsync();
        // The tab first shows the seed plan, which holds only Aurora.
        await UntilAsync(() => Names(plan.ViewAllCollectionItems) is ["Aurora Home Furnishings"] ? plan : null);

        // Birch & Bloom Gifts (B, floor 3) is added before Dune Tabletop (B, floor 1).
        await Do(() => plan.AddToPlanCommand.Execute(null));
        var add = (await PageAsync<AddMarketPlanPage>()).ViewModel;
        foreach (var name in new[] { "Birch & Bloom Gifts", "Dune Tabletop" })
        {
            // The query filters the add page's groups; the matching card is polled because the
            // results arrive after the query changes.
            await Do(() => add.SearchQuery = name);
            var card = await UntilAsync(() => add.BrandCardGroups?.SelectMany(g => g).FirstOrDefault(c => c.BrandName == name));
            await Do(() => add.AddExhibitorToPlanCommand.Execute(card));
            await Task.Delay(50);
        }
        await Do(() => add.CloseCommand.Execute(null));
        await PageAsync<MarketPlanTabPage>();

        // Rows are read as expected[(int)sort], so their order follows the enum's numeric values,
        // not the order of the loop below.
        string[][] expected =
        [
            ["Aurora Home Furnishings", "Dune Tabletop", "Birch & Bloom Gifts"],
            ["Birch & Bloom Gifts", "Dune Tabletop", "Aurora Home Furnishings"],
            ["Aurora Home Furnishings", "Birch & Bloom Gifts", "Dune Tabletop"],
            ["Dune Tabletop", "Birch & Bloom Gifts", "Aurora Home Furnishings"],
        ];
        foreach (var sort in new[] { MarketPlanSortType.BuildingDescendingFloorDescending, MarketPlanSortType.ExhibitorNameAscending,
                     MarketPlanSortType.ExhibitorAddedToMarketPlanOnDescending, MarketPlanSortType.BuildingAscendingFloorAscending })
        {
            await Do(() => plan.ShowSortTypeSelectorCommand.Execute(null));
            var selector = (await PageAsync<MarketPlanSortSelector>()).ViewModel;
            // The selector page is popped and ResultAction is called with the sort, both in one UI
            // loop turn.
            await Do(() => { Services.GetRequiredService<IAppNavigation>().Pop(); selector.ResultAction(sort); });
            await PageAsync<MarketPlanTabPage>();
            // SequenceEqual needs the exact order, so each sort must reorder all three names.
            await UntilAsync(() => Names(plan.ViewAllCollectionItems).SequenceEqual(expected[(int)sort]));
        }

        await Do(() => plan.SearchQuery = "bloom");
        // The lower-case "bloom" must match "Birch & Bloom Gifts" and nothing else, which the
        // single-element pattern checks.
        var birch = await UntilAsync(() => Cards(plan.ViewAllCollectionItems) is [{ ExhibitorName: "Birch & Bloom Gifts" } card] ? card : null);

        // A second visit of the same item is refused by the service and must leave the tab running.
        await Do(() => plan.MarkAsVisitedCommand.Execute(birch));
        // The second visit must not throw on the loop. AppTest's DisposeAsync fails the test if a
        // loop exception was recorded.
        await Do(() => plan.MarkAsVisitedCommand.Execute(birch));
        await UntilAsync(() => Cards(plan.ViewAllCollectionItems) is [{ Visited: true }]);
    }

    [Fact]
    public async Task A_plan_item_scheduled_on_a_day_is_listed_on_that_day_and_removed_from_the_plan()
    {
        var plan = await OpenPlanTabAsync();
        // SingleOrDefault yields null until the list holds exactly one card, so polling continues
        // until then.
        var aurora = await UntilAsync(() => Cards(plan.ViewAllCollectionItems).SingleOrDefault());

        // The seed schedules it on the market's first day, 2027-01-24; it moves to the third.
        await Do(() => plan.ScheduleMenuCommand.Execute(aurora));
        var schedule = (await PageAsync<MarketPlanSchedulePage>()).ViewModel;
        var days = await UntilAsync(() => schedule.ScheduleDates);
        await Do(() =>
        {
            // Only 2027-01-26 is selected; every other day is cleared before the selection and the
            // schedule are saved.
            foreach (var day in days) day.Selected = day.Date == new DateTime(2027, 1, 26);
            schedule.DateSelectedCommand.Execute(null);
            schedule.SaveScheduleCommand.Execute(null);
            Services.GetRequiredService<IAppNavigation>().Pop();
        });
        await PageAsync<MarketPlanTabPage>();
        // Sub-tab "1" is the schedule list. Index 2 is the third day, 2027-01-26, where Aurora now
        // is.
        await Do(() => plan.SelectSubTabCommand.Execute("1"));
        await Do(() => plan.SelectedIndex = 2);
        await UntilAsync(() => Names(plan.MyScheduleCollectionItems) is ["Aurora Home Furnishings"]);
        // Index 0 is 2027-01-24, the seed day, which must now be empty.
        await Do(() => plan.SelectedIndex = 0);
        // The null check is needed because Names of a null list is also empty, so a list not yet
        // loaded would otherwise pass.
        await UntilAsync(() => plan.MyScheduleCollectionItems is { } items && Names(items).Length == 0);

        await Do(() => plan.SelectSubTabCommand.Execute("0"));
        await Do(() => plan.MoreActionsMenuCommand.Execute(aurora));
        var actions = (await PageAsync<MarketPlanMoreActionsPage>()).ViewModel;
        await UntilAsync(() => actions.Item);
        // Confirms the removal alert. The finally block sets the answer back to false for the
        // tests that follow.
        MauiPlatform.MauiPlatformHost.AlertAnswer = _ => true;
        try
        {
            await Do(() => actions.RemoveCommand.Execute(null));
            await PageAsync<MarketPlanTabPage>();
            // As above, a null list must not count as an empty one.
            await UntilAsync(() => plan.ViewAllCollectionItems is { } items && Names(items).Length == 0);
        }
        finally
        {
            MauiPlatform.MauiPlatformHost.AlertAnswer = _ => false;
        }
    }

    private async Task<MarketPlanTabViewModel> OpenPlanTabAsync()
    {
        await PageAsync<LandingPage>();
        await SignInAsync();
        var markets = (AllMarketsPageModel)(await PageAsync<AllMarketsPage>()).BindingContext;
        var card = await UntilAsync(() => markets.MarketCards?.FirstOrDefault(m => m.MarketId == 101));
        await Do(() => markets.GoToMarketCommand.Execute(card));
        await PageAsync<MarketHomeTabPage>();
        await Do(() => Services.GetRequiredService<IAppNavigation>().SwitchTabs(TabType.Plan));
        return (await PageAsync<MarketPlanTabPage>()).ViewModel;
    }

    /// <summary>
    /// OnLoop needs a result, so the action is wrapped to return true.
    /// </summary>
    private static Task<bool> Do(Action action) => OnLoop(() => { action(); return true; });

    /// <summary>The cards of a plan list, through its building-and-floor groups when it is grouped.</summary>
    private static MarketPlanItemCard[] Cards(IEnumerable? items) =>
        items?.Cast<object>().SelectMany(i => i is IEnumerable<MarketPlanItemCard> g ? g : [(MarketPlanItemCard)i]).ToArray() ?? [];

    private static string[] Names(IEnumerable? items) => Cards(items).Select(c => c.ExhibitorName).ToArray();
}

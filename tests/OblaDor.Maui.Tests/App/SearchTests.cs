/*
 * Drives the Search tab of market 101 as a user of its own. SearchTabAsync signs in, enters the
 * market, switches tabs and waits for the full brand list. FilterAsync opens the filter list, lets
 * a test pick, and closes it back to the tab. PickAsync goes one level deeper, into a filter's
 * value page. BrandsAsync is the single check: it polls until the tab's brand names match the
 * expected list exactly and in order.
 */
using MauiPlatform;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Models;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;

namespace OblaDor.Maui.Tests.App;

/// <summary>The Search tab, its filter pages and its add-to-plan toggle, in market 101 of the seed.</summary>
public class SearchTests(StandInServerFixture server) : AppTest(server)
{
    /// <summary>
    /// Listed in the order the tab shows them, since BrandsAsync compares sequences.
    /// </summary>
    private static readonly string[] AllBrands =
        ["Aurora Home Furnishings", "Aurora Studio", "Birch & Bloom Gifts", "Bloom Candle Works", "Cedar Outdoor Living", "Cedar Teak", "Dune Tabletop", "3 Sisters Home"];

    // A user of its own: what these tests put on the plan reaches the stand-in server, where other tests read test-user-1's plan.
    private static readonly User Searcher = new("search-user", "Search", "User", "search-user@example.com", "");

    /// <summary>
    /// Wraps an action for OnLoop, which needs a function with a result.
    /// </summary>
    private static Task Do(Action action) => OnLoop(() => { action(); return true; });

    /// <summary>
    /// Returns the names once they match; while they differ it yields null, which keeps UntilAsync
    /// polling.
    /// </summary>
    private static Task<string[]> BrandsAsync(MarketSearchTabViewModel tab, params string[] expected) =>
        UntilAsync(() => tab.BrandCards.Select(c => c.BrandName).ToArray() is var names && names.SequenceEqual(expected) ? names : null);

    private async Task<MarketSearchTabViewModel> SearchTabAsync()
    {
        await SignInAsync(Searcher);
        var markets = (AllMarketsPageModel)(await PageAsync<AllMarketsPage>()).BindingContext;
        var card = await UntilAsync(() => markets.MarketCards?.FirstOrDefault(c => c.MarketId == 101));
        await Do(() => markets.GoToMarketCommand.Execute(card));
        var home = (MarketHomeTabViewModel)(await PageAsync<MarketHomeTabPage>()).BindingContext;
        await Do(() => home.TabTappedCommand.Execute(TabType.Search));
        var tab = (await PageAsync<MarketSearchTabPage>()).ViewModel;
        await BrandsAsync(tab, AllBrands);
        return tab;
    }

    /// <summary>Opens the filter list from the tab, lets <paramref name="choose"/> pick on it, and closes it back to the tab.</summary>
    private static async Task FilterAsync(MarketSearchTabViewModel tab, Func<SearchFilterViewModel, Task> choose)
    {
        await Do(() => tab.ShowSearchFilterCommand.Execute(null));
        var filters = (await PageAsync<SearchFilterPage>()).ViewModel;
        // Waits until the filter models are loaded before the caller's choice, which looks them up
        // by name.
        await UntilAsync(() => filters.FilterModels.Count > 0);
        await choose(filters);
        // Closing the modal must land back on the Search tab before the next step.
        await Do(() => filters.CloseModalCommand.Execute(null));
        await PageAsync<MarketSearchTabPage>();
    }

    /// <summary>A filter with values: its FilterPage, one value ticked (a top-level one or one below it), back.</summary>
    private static async Task PickAsync(SearchFilterViewModel filters, string filter, string value, string? below = null)
    {
        // Single throws if the filter name is missing or appears twice.
        await Do(() => filters.FilterSelectedCommand.Execute(filters.FilterModels.Single(f => f.FilterName == filter)));
        var page = (await PageAsync<FilterPage>()).ViewModel;
        await Do(() =>
        {
            var top = page.SubFilterModels.Single(s => s.SubFilterName == value);
            // With no value below, the top-level value is ticked; otherwise only the named child
            // value is ticked.
            if (below is null) page.FilterSelectedCommand.Execute(top);
            else page.SubFilterSelectedCommand.Execute(top.SubFilterValues!.Single(s => s.SubFilterName == below));
        });
        // Leaves the value page with the platform back button and waits for the filter list again.
        await MauiPlatformHost.BackButtonAsync();
        await PageAsync<SearchFilterPage>();
    }

    [Fact]
    public async Task The_search_tab_lists_the_brands_a_typed_query_and_a_filter_narrow_them_and_a_brand_goes_on_the_plan()
    {
        var tab = await SearchTabAsync();
        var searchBar = await OnLoop(() => ((MarketSearchTabPage)Shell.Current.CurrentPage).FindByName<SearchBar>("ExhibitorsSearchBar"));

        await OnLoop(() => searchBar.Text = "home");
        // The lowercase "home" matches both brands that contain "Home", so the text search ignores
        // case.
        await BrandsAsync(tab, "Aurora Home Furnishings", "3 Sisters Home");
        await OnLoop(() => searchBar.Text = "");
        await BrandsAsync(tab, AllBrands);

        // This filter has no value page, so selecting it in the list turns it on directly.
        await FilterAsync(tab, f => Do(() => f.FilterSelectedCommand.Execute(f.FilterModels.Single(m => m.FilterName == "New To Market"))));
        await BrandsAsync(tab, "Aurora Studio", "Birch & Bloom Gifts");
        // One active filter gives a count of 1.
        Assert.Equal(1, tab.FilterCount);

        var birch = tab.BrandCards.Single(c => c.BrandName == "Birch & Bloom Gifts");
        Assert.False(birch.HasMarketPlan);
        await Do(() => tab.AddBrandToPlanCommand.Execute(birch));
        // Looks the card up again on every poll and waits until it shows the plan.
        await UntilAsync(() => tab.BrandCards.Single(c => c.BrandName == "Birch & Bloom Gifts").HasMarketPlan);
        // Adding to the plan must not raise any alert.
        Assert.Empty(Recorded.Alerts);
    }

    [Fact]
    public async Task One_filter_of_each_kind_narrows_the_brands_and_clearing_all_filters_restores_them()
    {
        var tab = await SearchTabAsync();

        // A boolean filter on the exhibitor, a category below its parent, a building, a dynamic group of market.filters.
        await FilterAsync(tab, f => Do(() => f.FilterSelectedCommand.Execute(f.FilterModels.Single(m => m.FilterName == "Show Specials"))));
        await BrandsAsync(tab, "Aurora Home Furnishings", "Aurora Studio", "Cedar Outdoor Living", "Cedar Teak", "3 Sisters Home");
        // Each step clears all filters first, so only one filter narrows the list at a time.
        await FilterAsync(tab, async f => { await Do(() => f.ClearAllFiltersCommand.Execute(null)); await PickAsync(f, "Product Categories", "Furniture", "Outdoor"); });
        await BrandsAsync(tab, "Cedar Outdoor Living", "Cedar Teak");
        await FilterAsync(tab, async f => { await Do(() => f.ClearAllFiltersCommand.Execute(null)); await PickAsync(f, "Locations", "B"); });
        await BrandsAsync(tab, "Birch & Bloom Gifts", "Bloom Candle Works", "Dune Tabletop");
        await FilterAsync(tab, async f => { await Do(() => f.ClearAllFiltersCommand.Execute(null)); await PickAsync(f, "Style", "Coastal"); });
        await BrandsAsync(tab, "Birch & Bloom Gifts", "Bloom Candle Works");

        await FilterAsync(tab, f => Do(() => f.ClearAllFiltersCommand.Execute(null)));
        await BrandsAsync(tab, AllBrands);
        // Clearing everything brings back all eight brands and a filter count of 0.
        Assert.Equal(0, tab.FilterCount);
    }
}

/*
 * Tests of the app's market, brand, market plan, activity and product services over the real
 * repositories, with data pulled from the test server by one-shot syncs. WithMarket101 builds a
 * fresh AppServices and syncs market 101's page data; callers own the returned instance and
 * dispose it through using. Assertions rely on the ids and counts of the seeded documents.
 */
using Couchbase.Lite;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Tests.Data;

/// <summary>The app's services over the real repositories, fed by the stand-in server.</summary>
[Collection(StandInServerCollection.Name)]
public class ServiceTests(StandInServerFixture server)
{
    private static readonly User TestUser = new("test-user-1", "Test", "User", "test-user-1@example.com");

    private async Task<AppServices> WithMarket101()
    {
        var app = new AppServices(server);
        // The test fails at once if the one-shot does not complete, because every later assertion
        // needs the synced data.
        Assert.True(await app.SignedInSync().SyncMarketPageDataOneShotAsync(TestUser.Id, 101, _ => { }));
        return app;
    }

    [Fact]
    public async Task The_market_sync_reports_progress_up_to_all_documents_and_completes()
    {
        using var app = new AppServices(server);
        var reports = new List<SyncStatus>();

        // Progress reports can arrive on another thread, so the list is locked when written and
        // when read.
        var completed = await app.SignedInSync().SyncMarketPageDataOneShotAsync(TestUser.Id, 101, s => { lock (reports) reports.Add(s); });

        // Channel "101": 8 brands, 4 exhibitors, 1 filter, 10 content blocks; "test-user-1-101": a plan and its item.
        Assert.True(completed);
        lock (reports)
        {
            // The 25 is 8 + 4 + 1 + 10 + 2. No report may count more completed documents than its
            // total, or a total above 25.
            Assert.All(reports, s => Assert.True(s.Completed <= s.Total && s.Total <= 25, $"{s.Completed}/{s.Total}"));
            // At least one report must be complete, with all 25 documents counted.
            Assert.Contains(reports, s => s.IsCompleted && s.Completed == 25 && s.Total == 25);
        }
    }

    [Fact]
    public async Task All_markets_lists_current_markets_with_the_users_registered_ones_first()
    {
        using var app = new AppServices(server);
        Assert.True(await app.SignedInSync().SyncAllMarketsPageDataOneShotAsync(TestUser.Id, _ => { }));

        var markets = app.Get<IMarketService>().GetAllMarketsPageItems(TestUser).Select(m => (m.Market?.MetaId, m.Registration?.MetaId));

        // market-102 starts earlier, market-100 is past, and other-user-2's registration for 102 is not the user's.
        Assert.Equal([("market-101", "registration-test-user-1-101"), ("market-102", null)], markets);

        // A registration deleted on the server leaves the user unregistered for Scan & Go and the profile too.
        var deleted = new Dictionary<string, object?> { ["profileId"] = "test-user-1", ["marketId"] = 101, ["eventCode"] = "LVM-W27", ["deletedOn"] = "2026-12-01T00:00:00.0000000+00:00" };
        // The synced registration is overwritten, last write winning, by a copy that carries
        // deletedOn, as a server-side delete would leave it.
        app.DataSource.DataManager.GetCollection<RegistrationEntity>(out _).Save(new MutableDocument("registration-test-user-1-101", deleted), ConcurrencyControl.LastWriteWins);
        var service = app.Get<IMarketService>();
        // A registration with deletedOn no longer counts, so both items come back without one.
        Assert.Null(service.GetScanAndGoItem(TestUser, 101).Single().Registration);
        Assert.Null(service.GetProfileItem(TestUser, 101).Single().Registration);
    }

    [Fact]
    public async Task The_brand_directory_searches_names_and_filters_by_showroom_with_the_users_plan_items()
    {
        using var app = await WithMarket101();
        var brands = app.Get<IBrandService>();

        // The search term home matches exactly these two brand names, in this order.
        var named = brands.GetBrandsDirectoryPageItems(TestUser, 101, "home").Select(b => b.Brand.name);
        // A location filter with the values a and 1, and with the third tuple value left null.
        var location = new FilterData("Locations", FilterType.FirstTwo) { Values = { Tuple.Create("a", (string?)"1", (string?)null) } };
        var inA1 = brands.GetBrandsDirectoryPageItems(TestUser, 101, "", [location]).Select(b => (b.Brand.MetaId, b.MarketPlanItem?.MetaId));

        Assert.Equal(["Aurora Home Furnishings", "3 Sisters Home"], named);
        // exh-101-3 has building A and floor 1 only in different showrooms; the seed plan item holds
        // exh-101-1 with its line brand-101-2, which also puts the exhibitor brand on the plan.
        Assert.Equal([("brand-101-1", "marketplanitem-test-user-1-101-1"), ("brand-101-2", "marketplanitem-test-user-1-101-1"), ("brand-101-3", null)], inA1);
    }

    [Fact]
    public async Task An_exhibitor_is_added_to_the_market_plan_once_and_removed_again()
    {
        using var app = await WithMarket101();
        var plan = app.Get<IMarketPlanService>();

        // The returned item id is used below to check that the removal deleted the item.
        var itemId = plan.AddExhibitorToMarketPlan(TestUser.Id, 101, "exh-101-2");
        // A second add of the same exhibitor throws InvalidOperationException, while an add under
        // market 102 throws InvalidDataException.
        Assert.Throws<InvalidOperationException>(() => plan.AddExhibitorToMarketPlan(TestUser.Id, 101, "exh-101-2"));
        Assert.Throws<InvalidDataException>(() => plan.AddExhibitorToMarketPlan(TestUser.Id, 102, "exh-101-2"));
        plan.RemoveExhibitorFromMarketPlan(TestUser.Id, 101, "exh-101-2");

        // After removal, the repository no longer returns the item by its id.
        Assert.Null(app.Get<IMarketPlanRepository>().GetMarketPlanItem(itemId));
    }

    [Fact]
    public async Task A_checked_in_exhibitor_is_neither_checked_in_again_nor_removed_from_the_plan()
    {
        using var app = await WithMarket101();
        var plan = app.Get<IMarketPlanService>();
        var itemId = plan.AddExhibitorToMarketPlan(TestUser.Id, 101, "exh-101-3");

        // A manual check-in is recorded against the plan item, and the two throws below depend on
        // it.
        app.Get<IActivityService>().CreateActivity(TestUser.Id, 101, itemId, ActivityType.ManualCheckin);

        // A second manual check-in for the same item throws InvalidDataException, and removal from
        // the plan throws InvalidOperationException.
        Assert.Throws<InvalidDataException>(() => app.Get<IActivityService>().CreateActivity(TestUser.Id, 101, itemId, ActivityType.ManualCheckin));
        Assert.Throws<InvalidOperationException>(() => plan.RemoveExhibitorFromMarketPlan(TestUser.Id, 101, "exh-101-3"));
    }

    [Fact]
    public async Task A_product_keeps_only_the_images_that_answer_and_an_unknown_one_is_null()
    {
        using var app = new AppServices(server);
        var products = app.Get<IProductService>();

        // Only the image URLs whose images respond are kept, in their original order; the others
        // are dropped.
        var product = await products.GetProduct("CB-1001", "VP12213", 1);

        Assert.Equal([$"{server.BaseUrl}/images/product-front.png", $"{server.BaseUrl}/images/product-side.png"], product.imageUrls);
        // An unknown SKU gives null, not an exception.
        Assert.Null(await products.GetProduct("CB-1001", "NO-SUCH-SKU", 1));
    }
}

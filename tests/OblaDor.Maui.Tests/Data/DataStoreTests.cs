/*
 * Tests of the Couchbase Lite data layer that AppServices builds against the test server. They
 * cover saving entities and reading them back through a join and a live query, one-shot and
 * continuous replication, and stopping or starting replicators while another replication runs.
 * Each test builds its own AppServices over a fresh database directory and disposes it through
 * using. Every asynchronous outcome is awaited for at most Wait.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using Couchbase.Lite.Query;
using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Collections;
using Extensions.CouchbaseLite.Configuration;
using Extensions.CouchbaseLite.Models;
using OblaDor.Maui.Application.Exceptions;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Data.Helpers;

namespace OblaDor.Maui.Tests.Data;

/// <summary>The data store wrapper (Extensions.CouchbaseLite's DataManager, QueryHelper and SyncManager) over the replacement.</summary>
[Collection(StandInServerCollection.Name)]
public class DataStoreTests(StandInServerFixture server)
{
    /// <summary>
    /// This bound caps every wait below, so a replication that never reports back makes WaitAsync
    /// throw and the test fails without hanging.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    [Fact]
    public async Task A_saved_entity_is_found_by_a_join_and_a_live_query_hears_of_it()
    {
        using var app = new AppServices(server);
        var data = app.DataSource;
        // The join matches an item's marketPlan_id to a plan's meta id, so an item produces a row
        // only when its plan exists.
        var query = QueryBuilder.Select(data.QueryHelper.GetSelectResults<MarketPlanItemEntity, MarketPlanEntity>())
            .From(data.QueryHelper.GetDataSource<MarketPlanItemEntity>())
            .Join(Join.InnerJoin(data.QueryHelper.GetDataSource<MarketPlanEntity>())
                .On(data.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("marketPlan_id").EqualTo(data.QueryHelper.GetMetaIdExpression<MarketPlanEntity>())));
        using var items = new CouchbaseLiteCollection<(MarketPlanItemEntity?, MarketPlanEntity?)>(data.DataManager.DatabaseName, "items", query,
            row => (data.DataDeserializer.DeserializeDataEntity<MarketPlanItemEntity>(row), data.DataDeserializer.DeserializeDataEntity<MarketPlanEntity>(row)), null);
        // RunContinuationsAsynchronously keeps the test's continuation off the thread that
        // delivers the notification.
        var heard = new TaskCompletionSource<List<(MarketPlanItemEntity?, MarketPlanEntity?)>>(TaskCreationOptions.RunContinuationsAsynchronously);
        // An empty result set does not complete the source; only the first non-empty one does. A
        // notification error faults the source instead.
        using var subscription = items.SubscribeForNotifications((_, rows) => { if (rows.Any()) heard.TrySetResult(rows.ToList()); }, (_, e) => heard.TrySetException(e));

        // The plan is saved first so the item can hold the plan's generated id in marketPlan_id.
        var planId = data.DataManager.Save(new MarketPlanEntity { profileId = "test-user-1", marketId = 101 });
        var itemId = data.DataManager.Save(new MarketPlanItemEntity { profileId = "test-user-1", marketId = 101, exhibitor_id = "exh-101-2", marketPlan_id = planId });

        var (item, plan) = Assert.Single(await heard.Task.WaitAsync(Wait));
        Assert.Equal((itemId, "exh-101-2", planId, 101), (item?.MetaId, item?.exhibitor_id, plan?.MetaId, plan?.marketId));
        // Executing the same query directly must also give exactly one row, whose
        // marketPlanItemsId column holds the item's id.
        Assert.Equal(itemId, Assert.Single(query.Execute().AllResults()).GetString("marketPlanItemsId"));
        // An empty meta id, as a null one, saves a new document under a generated id.
        var emptyId = data.DataManager.Save(new MarketPlanEntity { MetaId = "", profileId = "test-user-1", marketId = 102 });
        Assert.NotNull(data.DataManager.GetCollection<MarketPlanEntity>(out _).GetDocument(emptyId));
    }

    [Fact]
    public async Task A_one_shot_pulls_the_seed_documents_of_its_channel_and_ends_stopped()
    {
        using var app = new AppServices(server);
        var data = app.DataSource;
        await data.SyncManager.LogIn("stand-in-id-token");
        var stopped = new TaskCompletionSource<SyncServiceStatus>(TaskCreationOptions.RunContinuationsAsynchronously);

        // The one-shot covers scope market, channel 102 and only the exhibitors collection. The
        // callback completes the source when the replicator reports Stopped.
        await data.SyncManager.StartOneShotReplicationAsync(
            new SyncChannelConfiguration { SyncServiceId = "sync-markets-oneshot", Scope = "market", Channel = "102", CollectionNames = { "exhibitors" } },
            e => { if (e.Status.ReplicatorStatus.Activity == ReplicatorActivityLevel.Stopped) stopped.TrySetResult(e.Status); });

        var status = await stopped.Task.WaitAsync(Wait);
        Assert.Null(status.ReplicatorStatus.Error);
        Assert.False(status.IsCancelled);
        // Exactly the four exhibitors of channel 102 must arrive, compared in sorted id order.
        var ids = QueryBuilder.Select(SelectResult.Expression(data.QueryHelper.GetMetaIdExpression<ExhibitorEntity>()).As("id"))
            .From(data.QueryHelper.GetDataSource<ExhibitorEntity>()).Execute().AllResults().Select(r => r.GetString("id")).Order();
        Assert.Equal(["exh-102-1", "exh-102-2", "exh-102-3", "exh-102-4"], ids);
    }

    [Fact]
    public async Task A_stopped_one_shot_no_longer_holds_its_collections_when_its_caller_hears_of_it()
    {
        using var app = new AppServices(server);
        var data = app.DataSource;
        await data.SyncManager.LogIn("stand-in-id-token");
        // The source holds the restart task created inside the callback, so the test can await it
        // outside.
        var restart = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);

        // As the configuration items refresh does: the continuous replication starts again once the one-shot has stopped.
        await data.SyncManager.StartOneShotReplicationAsync(SyncHelper.OneShotConfigurationItemsConfiguration, e =>
        {
            // The continuous replication is started from inside the Stopped callback, so it only
            // succeeds if the one-shot has already released its collections.
            if (e.Status.ReplicatorStatus.Activity == ReplicatorActivityLevel.Stopped)
                restart.TrySetResult(data.SyncManager.StartContinuousReplicationAsync(SyncHelper.ContinuousConfigurationItemsConfiguration));
        });

        // The outer await obtains the restart task, and the inner await waits for it and rethrows
        // any exception it raised.
        await (await restart.Task.WaitAsync(Wait));
    }

    [Fact]
    public async Task Stopping_the_replication_of_the_market_left_leaves_the_one_shot_of_the_market_entered()
    {
        using var app = new AppServices(server);
        var sync = app.SignedInSync();

        // The one-shot for market 102 is started but not awaited, so stopping market 101's
        // replications overlaps it.
        var entered = sync.SyncMarketPageDataOneShotAsync("test-user-1", 102, _ => { });
        await sync.StopAllMarketSpecificReplicationAsync("test-user-1", 101);

        // true means the one-shot for market 102 completed; stopping market 101's replications did
        // not cancel it.
        Assert.True(await entered.WaitAsync(Wait));
    }

    [Fact]
    public async Task A_continuous_replicator_pushes_a_local_change_to_the_server()
    {
        using var app = new AppServices(server);
        var data = app.DataSource;
        await data.SyncManager.LogIn("stand-in-id-token");
        await data.SyncManager.StartContinuousReplicationAsync(
            new SyncChannelConfiguration { SyncServiceId = "sync-buyer-continuous", Scope = "buyer", Channel = "test-user-1-101", CollectionNames = { "marketPlanItems" } });

        // The entity is saved after the replicator starts, so it can reach the server only through
        // the continuous push.
        var id = data.DataManager.Save(new MarketPlanItemEntity { profileId = "test-user-1", marketId = 101, exhibitor_id = "exh-101-4" });

        using var http = new HttpClient { BaseAddress = new Uri(server.BaseUrl) };
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "stand-in-id-token");
        var deadline = DateTime.UtcNow + Wait;
        HttpResponseMessage response;
        // Polls every 200 ms until the document exists or the deadline passes. After the deadline,
        // EnsureSuccessStatusCode turns the last failed response into an exception.
        while (!(response = await http.GetAsync($"/oblador.buyer.marketPlanItems/{id}")).IsSuccessStatusCode && DateTime.UtcNow < deadline)
        {
            await Task.Delay(200);
        }
        using var pushed = JsonDocument.Parse(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
        Assert.Equal("exh-101-4", pushed.RootElement.GetProperty("exhibitor_id").GetString());
        // The pushed document's first channel is test-user-1-101, the entity's profileId joined
        // with its marketId.
        Assert.Equal("test-user-1-101", pushed.RootElement.GetProperty("_channels")[0].GetString());
    }

    [Fact]
    public async Task An_unknown_sync_host_ends_the_one_shot_as_an_internet_outage_left_incomplete()
    {
        // A host under the reserved .invalid domain never resolves, so the one-shot fails at the
        // network level.
        using var app = new AppServices(server, syncEndpoint: "ws://no-such-host.invalid:4984/oblador");
        var sync = app.SignedInSync();

        var outage = await Assert.ThrowsAsync<SyncServiceInternetOutageException>(
            () => sync.SyncAllMarketsPageDataOneShotAsync("test-user-1", _ => { }).WaitAsync(Wait));

        // The outage exception wraps the Couchbase Lite network error, and afterwards the
        // all-markets one-shot is recorded as incomplete for the user.
        Assert.IsType<Couchbase.Lite.CouchbaseNetworkException>(outage.InnerException);
        Assert.True(sync.IsAllMarketsPageDataOneShotIncomplete("test-user-1"));
    }
}

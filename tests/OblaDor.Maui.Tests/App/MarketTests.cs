/*
 * Drives the running app through entering and leaving a market as a signed-in user, checking the
 * view models, the selected market in the app state, and the log lines that the replication
 * handlers write. Each test acts only through view-model commands run on the UI loop with OnLoop,
 * then waits on visible state with PageAsync and UntilAsync. LogLines captures Trace output while
 * a test runs, so assertions about sync channels can read what the app logged.
 */
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;

namespace OblaDor.Maui.Tests.App;

public class MarketTests(StandInServerFixture server) : AppTest(server)
{
    [Fact]
    public async Task A_market_from_the_list_opens_on_its_home_tab_and_leaving_it_returns_to_the_list()
    {
        // Created before sign-in so the listener is in Trace.Listeners before any handler writes;
        // disposing it at the end of the test removes it again.
        using var log = new LogLines();
        var appStateManager = Services.GetRequiredService<IAppStateManager>();
        var marketChanges = new List<(int?, int?)>();
        // Subscribed before SignInAsync so every change from sign-in onward is kept as an (old,
        // new) pair for the final assertion.
        appStateManager.SelectedMarketChanged += e => marketChanges.Add((e.OldSelectedMarketId, e.NewSelectedMarketId));
        await SignInAsync();
        var list = (AllMarketsPageModel)(await PageAsync<AllMarketsPage>()).BindingContext;
        // Polls until the list holds exactly two cards and copies them, so later changes to
        // MarketCards cannot alter the comparison.
        var cards = await UntilAsync(() => list.MarketCards is { Count: 2 } c ? c.ToList() : null);
        var repositoryOrder = Services.GetRequiredService<IMarketService>().GetAllMarketsPageItems(TestUser).Select(m => m.Market?.marketId);
        // The cards must come in the service's order for the same user; an item without a Market
        // gives null on both sides.
        Assert.Equal(repositoryOrder, cards.Select(c => c.MarketId));
        var marketId = cards[0].MarketId!.Value;

        // OnLoop takes a function with a result, so the lambda returns true after running the
        // command on the UI loop.
        await OnLoop(() => { list.GoToMarketCommand.Execute(cards[0]); return true; });
        var home = (MarketHomeTabViewModel)(await PageAsync<MarketHomeTabPage>()).BindingContext;
        Assert.Equal(marketId, appStateManager.AppState.NavigationRoute.SelectedMarketId);
        Assert.Equal((TabType.Home, marketId), (home.SelectedTab, home.MarketId));

        await OnLoop(() => { home.TabTappedCommand.Execute(TabType.Search); return true; });
        var search = (MarketSearchTabViewModel)(await PageAsync<MarketSearchTabPage>()).BindingContext;
        Assert.Equal((TabType.Search, marketId), (search.SelectedTab, search.MarketId));

        await OnLoop(() => { search.BackCommand.Execute(null); return true; });
        await PageAsync<AllMarketsPage>();
        Assert.Null(appStateManager.AppState.NavigationRoute.SelectedMarketId);
        // Exactly two notifications, entering (null, id) then leaving (id, null); switching tabs
        // inside the market must add none.
        Assert.Equal([(null, marketId), (marketId, null)], marketChanges);
        // SelectedMarketChangedNotification: the handler stops the market's buyer replication.
        await UntilAsync(() => log.Contains($"removed channel {TestUser.Id}-{marketId} from sync-buyer-continuous"));
        // Covers every line logged since the listener was created, not just those after leaving.
        Assert.False(log.Contains("Error handling notification"));
    }

    [Fact]
    public async Task A_pull_on_home_after_entering_the_market_runs_its_one_shot_again()
    {
        var home = await EnterMarket101Async();
        // Entering ran the one-shot and then started the continuous replication.
        var entered = await UntilAsync(() => home is { IsRefreshing: false, OneShotSyncStatus.IsCompleted: true } ? home.OneShotSyncStatus : null);

        // Awaited on the loop, so when this returns the pull has finished and set a new status.
        await OnLoop(() => home.RefreshCommand.ExecuteAsync(null));

        // NotSame shows the pull created a fresh status object instead of reusing the one from
        // entering.
        Assert.NotSame(entered, home.OneShotSyncStatus);
        Assert.True(home.OneShotSyncStatus!.IsCompleted);
    }

    [Fact]
    public async Task Leaving_the_market_during_a_pull_on_home_leaves_home_ready_and_the_market_not_replicating()
    {
        using var log = new LogLines();
        var home = await EnterMarket101Async();
        // Lets the entry sync settle first, so the pull below is the only work in progress.
        await UntilAsync(() => home is { IsRefreshing: false, OneShotSyncStatus.IsCompleted: true });

        Task pull = Task.CompletedTask;
        // Both commands run in one loop callback, so Back is issued while the pull is still
        // running.
        await OnLoop(() => { pull = home.RefreshCommand.ExecuteAsync(null); home.BackCommand.Execute(null); return true; });
        await pull;
        await PageAsync<AllMarketsPage>();

        Assert.False(home.IsBusy || home.IsRefreshing);
        var lines = log.Lines;
        // If the removal line never appears, FindLastIndex gives -1 and Skip(0) checks every line,
        // so any add at all fails the test.
        var removed = lines.FindLastIndex(l => l.Contains($"removed channel {TestUser.Id}-101 from sync-buyer-continuous"));
        Assert.DoesNotContain(lines.Skip(removed + 1), l => l.Contains($"added channel {TestUser.Id}-101 to sync-buyer-continuous"));
    }

    /// <summary>The app's log lines (Serilog's Debug sink writes through Trace).</summary>
    private sealed class LogLines : TraceListener
    {
        /// <summary>
        /// Every member locks this list because Trace can write from any thread.
        /// </summary>
        private readonly List<string> _lines = new();

        public LogLines() => Trace.Listeners.Add(this);

        public bool Contains(string text)
        {
            lock (_lines) return _lines.Any(l => l.Contains(text));
        }

        public List<string> Lines
        {
            // Returns a copy, so callers can search it without holding the lock.
            get { lock (_lines) return [.. _lines]; }
        }

        /// <summary>
        /// Each Write is stored as a line of its own, the same as WriteLine.
        /// </summary>
        public override void Write(string? message) => WriteLine(message);

        public override void WriteLine(string? message)
        {
            // Null is stored as an empty string so Contains never meets a null line.
            lock (_lines) _lines.Add(message ?? "");
        }

        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }
    }
}

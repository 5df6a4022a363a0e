/*
 * Shows the signed-in user's market cards as a live collection and runs a one-shot sync of the
 * page's data on pull-to-refresh. RefreshMarketCardsQuery builds the list and records the user it
 * was built for, so OnAppearing rebuilds only when the signed-in user differs from that record.
 * Pausing the data source unsubscribes the list. Resuming either flags a full refresh, when the
 * user's one-shot sync is incomplete, or only re-runs the query. RefreshAsync drops the
 * subscription, syncs, and rebuilds the query in its finally block, so the list returns after
 * success, an incomplete sync or an exception.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using Microsoft.Extensions.Logging;
using TabType = OblaDor.Maui.Application.Enums.TabType;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// The market list. The title-bar members come from BaseMarketPageModel (no market is selected here).
/// Setting IsRefreshing makes the page's pull-to-refresh run RefreshCommand.
/// </summary>
public partial class AllMarketsPageModel : BaseMarketPageModel
{
    /// <summary>
    /// Null until the first query for a signed-in user; each rebuild disposes the previous
    /// collection before assigning the new one.
    /// </summary>
    [ObservableProperty]
    private IObservableDisposableCollection<MarketCard>? _marketCards;

    [ObservableProperty]
    private bool _isRefreshing;

    /// <summary>
    /// Set when a rebuild starts; cleared by the live collection's completion callback or by the
    /// catch in RefreshMarketCardsQuery.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAllMarketsQueryNotRefreshing))]
    private bool _isAllMarketsQueryRefreshing;

    /// <summary>
    /// Written by the progress callback that RefreshAsync passes to the one-shot sync.
    /// </summary>
    [ObservableProperty]
    private SyncStatus? _oneShotSyncStatus;

    /// <summary>
    /// The user the current MarketCards was built for. It starts null, so with no user signed in
    /// Equals(null, null) is true and OnAppearing builds nothing.
    /// </summary>
    private User? _marketCardsUser;

    public bool IsAllMarketsQueryNotRefreshing => !IsAllMarketsQueryRefreshing;

    public AllMarketsPageModel(ILogger<AllMarketsPageModel> logger, IDataSourceManager dataSourceManager,
        IAlertService alertService, IAppStateManager appStateManager, IAppNavigation appNavigation,
        ILiveService liveService, IMarketService marketService, IExceptionHandlerService exceptionHandlerService,
        ISyncService syncService)
        : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService,
            exceptionHandlerService, syncService)
    {
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        // A shell page lives on: the list is rebuilt when another user signs in.
        if (!Equals(_marketCardsUser, appStateManager.AppState?.User))
        {
            RefreshMarketCardsQuery();
            // Only for a changed user: if that user's one-shot sync is incomplete, IsRefreshing is
            // raised as well, so a full sync follows the new query.
            RefreshIfOneShotIncomplete();
        }
    }

    protected override void OnPausing(object? sender, EventArgs e)
    {
        // OnResumed re-creates the query, so the list is not left unsubscribed.
        MarketCards?.Unsubscribe();

        base.OnPausing(sender, e);
    }

    protected override void OnResumed(object? sender, EventArgs e)
    {
        // An incomplete one-shot sync flags a full refresh; otherwise only the query is re-run.
        if (!RefreshIfOneShotIncomplete())
        {
            RefreshMarketCardsQuery();
        }

        base.OnResumed(sender, e);
    }

    [RelayCommand(CanExecute = nameof(IsNotBusy))]
    private async Task RefreshAsync()
    {
        if (appStateManager.AppState?.User is not { } user)
        {
            // Clears the flag the page raised on pull, so the refresh indicator stops even though
            // nothing is synced.
            IsRefreshing = false;
            return;
        }

        try
        {
            IsBusy = true;
            IsRefreshing = true;

            // The query is dropped while syncing and re-run in the finally block.
            MarketCards?.Unsubscribe();

            // Each progress report replaces OneShotSyncStatus; a false result means the sync did
            // not complete and is only logged.
            var result = await _syncService.SyncAllMarketsPageDataOneShotAsync(user.Id,
                status => OneShotSyncStatus = status);

            if (!result)
            {
                Logger.LogSyncAllMarketsPageDataOneShotIncomplete();
            }
        }
        catch (Exception ex)
        {
            // Sync errors are logged here and not shown to the user.
            Logger.LogSyncAllMarketsPageDataError(ex);
        }
        finally
        {
            IsRefreshing = false;
            IsBusy = false;
            // Runs after IsBusy is cleared, on every path through the try, so the list is rebuilt
            // even after a failed sync.
            RefreshMarketCardsQuery();
        }
    }

    [RelayCommand]
    private void GoToMarket(MarketCard marketCard)
    {
        // A card without a market id does nothing when tapped.
        if (marketCard.MarketId is { } marketId)
        {
            appNavigation.EnterMarket(marketId, TabType.Home);
        }
    }

    /// <summary>
    /// Returns true when it raised IsRefreshing. OnResumed then skips its own query rebuild,
    /// because the refresh rebuilds the query in its finally block.
    /// </summary>
    private bool RefreshIfOneShotIncomplete()
    {
        if (appStateManager.AppState?.User is { } user && _syncService.IsAllMarketsPageDataOneShotIncomplete(user.Id))
        {
            IsRefreshing = true;
            return true;
        }

        return false;
    }

    private void RefreshMarketCardsQuery()
    {
        if (appStateManager.AppState?.User is not { } user)
        {
            return;
        }

        try
        {
            IsAllMarketsQueryRefreshing = true;
            Logger.LogRefreshingQuery(nameof(RefreshMarketCardsQuery));
            // The user is recorded before the new collection is created, so if creation throws,
            // OnAppearing still does not retry for the same user.
            MarketCards?.Dispose();
            _marketCardsUser = user;
            MarketCards = _liveService.CreateLiveCollection(_marketService.GetAllMarketsPageItems(user), Logger,
                (dataModel, index) => new MarketCard(dataModel, index), OnError,
                () => IsAllMarketsQueryRefreshing = false);
        }
        catch (Exception e)
        {
            IsAllMarketsQueryRefreshing = false;
            // Creation failures go to the exception handler and are also shown in an alert.
            exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }

    public override void Dispose()
    {
        MarketCards?.Dispose();

        base.Dispose();
    }
}

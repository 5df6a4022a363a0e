/*
 * Home tab of a market: it shows the HomeTab content blocks and market plan cards, and runs a
 * one-shot sync of market page data on refresh. Changing the market disposes the old collections,
 * and pausing unsubscribes them. On resume the tab either raises IsRefreshing when the last
 * one-shot is incomplete or just re-runs the content-block query. A refresh stops continuous
 * replication, runs the one-shot with status reports, and restarts replication only if the same
 * market is still selected. It always re-queries content and reloads brand names at the end.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;
using OblaDor.Maui.Interfaces;
using Exception = System.Exception;

namespace OblaDor.Maui.ViewModels;

public partial class MarketHomeTabViewModel : BaseMarketContentBlocksTabViewModel
{
    [ObservableProperty]
    private bool _isRefreshing;

    [ObservableProperty]
    private bool _isPullToRefreshEnabled = true;

    /// <summary>
    /// Set from the sync callback during a refresh; null until the first status report.
    /// </summary>
    [ObservableProperty]
    private SyncStatus? _oneShotSyncStatus = null;

    protected override MarketContentBlockArea Area => MarketContentBlockArea.HomeTab;

    public MarketHomeTabViewModel(ILogger<MarketHomeTabViewModel> logger, IDataSourceManager dataSourceManager,
        IAlertService alertService, IAppStateManager appStateManager, IAppNavigation appNavigation,
        IMarketService marketService, IExceptionHandlerService exceptionHandlerService,
        ISyncService syncService, IMarketPlanService marketPlanService, ILiveService liveService, 
        IMarketContentBlockService marketContentBlockService, IBrandService brandService)
        : base(logger, dataSourceManager, alertService, appStateManager, appNavigation,
            marketService, exceptionHandlerService, marketPlanService, liveService,
            marketContentBlockService, brandService, syncService)
    {
    }

    protected override void OnMarketIdChanged()
    {
        base.OnMarketIdChanged();

        // Id is the market id from the base. A new market gets its old collections disposed and
        // IsRefreshing raised, while a cleared market only unsubscribes them, keeping the objects.
        if (Id != null)
        {
            DisposeMarketPlanItemCards();
            DisposeMarketContentBlocks();
            IsRefreshing = true;
        }
        else
        {
            MarketPlanItemCards?.Unsubscribe();
            MarketContentBlocks?.Unsubscribe();
        }
    }

    protected override void OnPausing(object? sender, EventArgs e)
    {
        // Live subscriptions are dropped while the app is paused, before the base handles pausing.
        MarketPlanItemCards?.Unsubscribe();
        MarketContentBlocks?.Unsubscribe();

        base.OnPausing(sender, e);
    }

    protected override void OnResumed(object? sender, EventArgs e)
    {
        // Both a signed-in user and a navigation route are needed; otherwise only the base resume
        // runs.
        if (appStateManager.AppState is { User: not null, NavigationRoute: { } navigationRoute })
        {
            if (navigationRoute.SelectedMarketId.HasValue)
            {
                // An unfinished one-shot for this user and market raises IsRefreshing. A finished
                // one only needs the local content-block query run again.
                if (_syncService.IsMarketPageDataOneShotIncomplete(appStateManager.AppState.User.Id, appStateManager.AppState.NavigationRoute.SelectedMarketId.Value))
                {
                    IsRefreshing = true;
                }
                else
                {
                    RefreshMarketContentBlocksQuery();
                }
            }
        }

        base.OnResumed(sender, e);
    }

    /// <summary>
    /// IsNotBusy gates the command, and RefreshAsync sets IsBusy, so a refresh is refused while the
    /// model is busy.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsNotBusy))]
    private async Task RefreshAsync()
    {
        // The selected market id is captured once, so the later comparison can tell whether the
        // user switched markets during the sync.
        if (appStateManager.AppState is { NavigationRoute: { SelectedMarketId: { } selectedMarketId }, User: not null })
        {
            try 
            {
                IsBusy = true;
                IsRefreshing = true;

                // Subscriptions are dropped for the duration of the sync; the finally block runs
                // the query again afterwards.
                MarketPlanItemCards?.Unsubscribe();
                MarketContentBlocks?.Unsubscribe();

                UpdateMarketLogoUrl();
                // The one-shot is refused while the continuous replication of the same channels runs; it
                // starts again below.
                await _syncService.StopContinuousBuyerMarketReplicationAsync(appStateManager.AppState.User.Id, selectedMarketId);
                // Each status report replaces OneShotSyncStatus. A false result means the sync did
                // not complete.
                var result = await _syncService.SyncMarketPageDataOneShotAsync(appStateManager.AppState.User.Id, selectedMarketId, 
                    status => 
                    {
                        OneShotSyncStatus = status;
                    });

                if (!result)
                {
                    Logger.LogSyncMarketPageDataOneShotIncomplete();
                    // Returning here skips restarting replication, but the finally block still
                    // re-queries and clears both flags.
                    return;
                }

                // Leaving the market meanwhile stopped its replication, which stays stopped.
                if (appStateManager.AppState.NavigationRoute?.SelectedMarketId == selectedMarketId)
                {
                    await _syncService.StartContinuousBuyerMarketReplicationAsync(appStateManager.AppState.User.Id, selectedMarketId);
                }
            }
            catch(Exception ex)
            {
                // Sync errors are only logged; the user sees no alert.
                Logger.LogSyncMarketPageDataError(ex);
            }
            finally
            {
                RefreshMarketContentBlocksQuery();
                if (appStateManager.AppState.NavigationRoute?.SelectedMarketId is { } currentMarketId)
                {
                    // Brand names are loaded for the market selected now, which can differ from
                    // the one just synced if the user switched.
                    _brandService.InitializeBrandNames(currentMarketId);
                }
                // Both flags are cleared last, on success, failure or early return alike.
                IsRefreshing = false;
                IsBusy = false;
            }
        }
    }
}

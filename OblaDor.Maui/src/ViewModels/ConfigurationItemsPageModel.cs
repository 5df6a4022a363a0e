/*
 * Lists the replicated configuration items as a live collection and refreshes them on demand. The
 * query is built only on the first appearance; later appearances keep the existing list.
 * RefreshAsync unsubscribes the list and runs the one-shot sync, reporting its progress into
 * OneShotSyncStatus. An inner finally then restarts continuous replication, and the outer finally
 * rebuilds the query, so the list is back after either success or failure.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Developer tool: the replicated configuration items. Refresh syncs them once, showing its
/// progress, starts their continuous replication again and re-runs the query.
/// </summary>
public partial class ConfigurationItemsPageModel : BasePageModel, ITransientViewModel
{
    private readonly IAppNavigation _appNavigation;
    private readonly IConfigurationService _configurationService;
    private readonly ILiveService _liveService;
    private readonly ISyncService _syncService;
    private readonly IExceptionHandlerService _exceptionHandlerService;

    /// <summary>
    /// Null until the first appearance; each rebuild disposes the previous collection before
    /// replacing it.
    /// </summary>
    [ObservableProperty]
    private IObservableDisposableCollection<ConfigurationItemModel>? _configurationItems;

    [ObservableProperty]
    private bool _isRefreshing;

    [ObservableProperty]
    private SyncStatus? _oneShotSyncStatus;

    public ConfigurationItemsPageModel(ILogger<ConfigurationItemsPageModel> logger,
        IDataSourceManager dataSourceManager,
        IAlertService alertService,
        IAppNavigation appNavigation,
        IConfigurationService configurationService,
        ILiveService liveService,
        ISyncService syncService,
        IExceptionHandlerService exceptionHandlerService)
        : base(logger, dataSourceManager, alertService)
    {
        _appNavigation = appNavigation;
        _configurationService = configurationService;
        _liveService = liveService;
        _syncService = syncService;
        _exceptionHandlerService = exceptionHandlerService;
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        // A transient page model is created anew for each push, so each push gets one query build
        // here.
        if (firstAppearing)
        {
            RefreshConfigurationItemsQuery();
        }
    }

    [RelayCommand]
    private async Task RefreshAsync()
    {
        try
        {
            IsRefreshing = true;
            // The live subscription is dropped for the duration of the sync; the outer finally
            // builds a fresh query.
            ConfigurationItems?.Unsubscribe();
            try
            {
                await _syncService.SyncConfigurationItemsPageDataOneShotAsync(status => OneShotSyncStatus = status);
            }
            finally
            {
                // The one-shot stopped the continuous replication, also when it failed.
                await _syncService.StartContinuousConfigurationItemsReplicationAsync();
            }
        }
        catch (Exception e)
        {
            // Errors from the sync or from the restart land here. If both throw, the restart's
            // exception replaces the sync's, because an exception raised in a finally block
            // supersedes the pending one.
            _exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
        finally
        {
            // The query is rebuilt before IsRefreshing is cleared, and this happens whether or not
            // the sync succeeded.
            RefreshConfigurationItemsQuery();
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    private void GoBack() => _appNavigation.Pop();

    private void RefreshConfigurationItemsQuery()
    {
        try
        {
            Logger.LogRefreshingQuery(nameof(RefreshConfigurationItemsQuery));
            // Disposing first leaves no earlier collection subscribed once the new one is
            // assigned.
            ConfigurationItems?.Dispose();
            ConfigurationItems = _liveService.CreateLiveCollection(_configurationService.GetConfigurationItems(), Logger,
                (dataModel, _) => new ConfigurationItemModel(dataModel), OnError);
        }
        catch (Exception e)
        {
            _exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }

    public override void Dispose()
    {
        // Disposes the current list before the base class detaches the data source events.
        ConfigurationItems?.Dispose();

        base.Dispose();
    }
}

/*
 * Shows the scan-and-go entry for the user's selected market through a live collection that the
 * live service builds over a market service query. The collection is created on appearing and on
 * resume, and torn down on disappearing, on pausing and on Dispose. Each change to it sets
 * ScanAndGoModel to its first item. The Register command opens that item's registration link with
 * the system launcher.
 */
using System.Collections.Specialized;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

public partial class ScanAndGoViewModel(
        ILogger<ScanAndGoViewModel> logger,
        IDataSourceManager dataSourceManager,
        IAlertService alertService,
        IAppNavigation appNavigation,
        IAppStateManager appStateManager,
        IMarketService marketService,
        ILiveService liveService)
        : BasePageModel(logger, dataSourceManager, alertService), ITransientViewModel
{
    [ObservableProperty]
    ScanAndGoModel _scanAndGoModel;

    [ObservableProperty]
    IObservableDisposableCollection<ScanAndGoModel> _scanAndGoCollection;

    private readonly IMarketService _marketService = marketService;

    private readonly IAppStateManager _appStateManager = appStateManager;

    private readonly ILiveService _liveService = liveService;

    /// <summary>
    /// Wraps each data item in a ScanAndGoModel; the index argument is not used.
    /// </summary>
    private ScanAndGoModel ViewModelConverter(IScanAndGoDataModel item, int index) => new(item);

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        Refresh();
    }

    public override async Task OnDisappearing()
    {
        await base.OnDisappearing();

        DisposeScanAndGoCollection();
    }

    protected override void OnPausing(object sender, EventArgs e)
    {
        DisposeScanAndGoCollection();

        base.OnPausing(sender, e);
    }

    protected override void OnResumed(object sender, EventArgs e)
    {
        Refresh();

        base.OnResumed(sender, e);
    }

    /// <summary>
    /// Unhooks the handler before disposing, so a disposed collection cannot update ScanAndGoModel.
    /// Setting the collection to null makes a second call do nothing.
    /// </summary>
    private void DisposeScanAndGoCollection()
    {
        if (ScanAndGoCollection is not null)
        {
            ScanAndGoCollection.CollectionChanged -= ScanAndGoCollection_CollectionChanged;
        }

        ScanAndGoCollection?.Dispose();
        ScanAndGoCollection = null;
    }
    private void Refresh()
    {
        // Drops any earlier collection first, so repeated appearing or resuming leaves only one
        // live subscription.
        DisposeScanAndGoCollection();

        var queryResult = _marketService.GetScanAndGoItem(_appStateManager.AppState.User, _appStateManager.AppState.NavigationRoute.SelectedMarketId.Value);
        ScanAndGoCollection = _liveService.CreateLiveCollection(queryResult, Logger, ViewModelConverter, OnError);
        ScanAndGoCollection.CollectionChanged += ScanAndGoCollection_CollectionChanged;
    }

    private void ScanAndGoCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only the first item is shown; it becomes null when the collection is empty or already
        // gone.
        ScanAndGoModel = ScanAndGoCollection?.FirstOrDefault();
    }

    [RelayCommand]
    private async Task Register()
    {
        // With no model or an empty link, the command returns without opening anything.
        if (string.IsNullOrEmpty(ScanAndGoModel?.RegistrationLink))
        {
            return;
        }

        await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(ScanAndGoModel.RegistrationLink);
    }

    public override void Dispose()
    {
        base.Dispose();

        DisposeScanAndGoCollection();
    }
}

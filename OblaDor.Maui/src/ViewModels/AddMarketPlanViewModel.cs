/*
 * Lets the user search exhibitor brands in the currently selected market and add them to or remove
 * them from their market plan. Every change to SearchQuery rebuilds a live grouped collection of
 * brand cards from the brand service, grouped by the first character of each brand name. The add
 * and remove commands pass the current user's id and the card's market and brand ids to the market
 * plan service. The live collection is released when the app pauses or the page model is disposed,
 * and rebuilt on resume.
 */
using System.Collections.ObjectModel;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

public partial class AddMarketPlanViewModel : BasePageModel, ITransientViewModel
{
    private readonly IAppStateManager _appStateManager;
    private readonly ILiveService _liveService;
    private readonly IBrandService _brandService;
    private readonly IExceptionHandlerService _exceptionHandlerService;
    private readonly IAppNavigation appNavigation;
    private readonly IMarketPlanService _marketPlanService;

    /// <summary>
    /// Replaced wholesale on each refresh; set to null after a pause or dispose.
    /// </summary>
    [ObservableProperty]
    private IObservableDisposableGroupCollection<IBrandDetailDataModel, BrandCard, BrandCardGroup> brandCardGroups;

    [ObservableProperty]
    private ObservableCollection<GroupedCollection> brandsList;

    [ObservableProperty]
    public partial string SearchQuery { get; set; } = string.Empty;
    
    [ObservableProperty]
    private bool _searching;

    public AddMarketPlanViewModel(ILogger<AddMarketPlanViewModel> logger, IDataSourceManager dataSourceManager, IAppNavigation appNavigation, IAlertService alertService,
        IAppStateManager appStateManager, ILiveService liveService, IBrandService brandService, IExceptionHandlerService exceptionHandlerService, IMarketPlanService marketPlanService) : base(logger,
        dataSourceManager, alertService)
    {
        _appStateManager = appStateManager;
        _liveService = liveService;
        _brandService = brandService;
        _exceptionHandlerService = exceptionHandlerService;
        this.appNavigation = appNavigation;
        _marketPlanService = marketPlanService;
    }

    /// <summary>
    /// Runs on every change, including CancelSearch resetting the query to empty, which clears the
    /// current groups without building new ones.
    /// </summary>
    partial void OnSearchQueryChanged(string value) => RefreshBrandsCollection();

    [RelayCommand]
    private void Close() => appNavigation.Pop();

    [RelayCommand]
    private void AddExhibitorToPlan(BrandCard brandCard)
    {
        try
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.Click);

            var userId = _appStateManager.AppState.User.Id;
           
            // Log entry is written only after this call returns, so a failed add is never logged.
            _marketPlanService.AddBrandToMarketPlan(userId, brandCard.MarketId, brandCard.BrandId);

            Logger.LogBrandAddedToPlan(userId, brandCard.MarketId, brandCard.ExhibitorId, brandCard.BrandId);
        }
        catch (Exception ex)
        {
            // Exceptions are reported and shown to the user here instead of escaping the command.
            _exceptionHandlerService.HandleThrownException(ex);
            Alert(ex);
        }
    }
    
    [RelayCommand]
    private void RemoveExhibitorFromPlan(BrandCard brandCard)
    {
        try
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.Click);
            var userId = _appStateManager.AppState.User.Id;
           
            // Unlike adding, a removal is not logged.
            _marketPlanService.RemoveBrandFromMarketPlan(userId, brandCard.MarketId, brandCard.BrandId);
        }
        catch (Exception ex)
        {
            _exceptionHandlerService.HandleThrownException(ex);
            Alert(ex);
        }
    }

    [RelayCommand]
    private void CancelSearch()
    {
        SearchQuery = string.Empty;
    }

    private void RefreshBrandsCollection()
    {
        try
        {
            IsBusy = true;

            // The previous collection is cleared and disposed before a replacement is assigned, so
            // only one live collection is held at a time.
            BrandCardGroups?.Clear();
            BrandCardGroups?.Dispose();

            // A new collection is built only when there is a user, a selected market and a
            // non-empty query; for example, the query "ac" with market 5 selected loads matching
            // brands for market 5, while an empty query loads nothing.
            if (_appStateManager.AppState.User is not null)
                if (_appStateManager.AppState.NavigationRoute.SelectedMarketId.HasValue && !string.IsNullOrEmpty(SearchQuery))
                {
                    // An empty filter list is passed, so only the search text narrows results;
                    // ToBrandCard maps each data model and GetGroupModel builds each group.
                    BrandCardGroups = _liveService.CreateLiveGroupCollection<IBrandDetailDataModel, BrandCard, BrandCardGroup>(
                        _brandService.GetBrandsDirectoryPageItems(_appStateManager.AppState.User,
                                                                  _appStateManager.AppState.NavigationRoute.SelectedMarketId.Value,
                                                                  SearchQuery, Enumerable.Empty<FilterData>().ToList()), Logger, ToBrandCard, GetGroupModel,
                        OnError, null);
                }
        }
        catch (Exception ex)
        {
            Alert(ex);
        }
        finally
        {
            // Runs even when building the collection throws, so the busy state never stays set.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Groups are keyed by index and the card's first brand-name character, so cards whose
    /// FirstCharacterOfBrandName is "A" share one header.
    /// </summary>
    private BrandCardGroup GetGroupModel(BrandCard brandCard, int index) =>
        new BrandCardGroup(index, brandCard.FirstCharacterOfBrandName);

    private BrandCard ToBrandCard(IBrandDetailDataModel dataModel, int index) =>
        new(dataModel);

    protected override void OnPausing(object? sender, EventArgs e)
    {
        // Released before the base pause handling runs.
        DisposeCollectionItems();

        base.OnPausing(sender, e);
    }

    protected override void OnResumed(object? sender, EventArgs e)
    {
        base.OnResumed(sender, e);

        // Rebuilt after base resume handling, because pausing dropped the collection.
        RefreshBrandsCollection();
    }

    private void DisposeCollectionItems()
    {
        if (BrandCardGroups is not null)
        {
            BrandCardGroups.Dispose();
            // Nulling the field keeps a later pause or Dispose from disposing the same collection
            // again.
            BrandCardGroups = null;
        }
    }

    public override void Dispose()
    {
        base.Dispose();

        DisposeCollectionItems();
    }
}

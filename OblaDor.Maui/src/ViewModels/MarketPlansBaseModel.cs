/*
 * Keeps one live list of market plan items for the selected market and the signed-in user, and
 * handles the commands on its cards. RefreshCollectionItems disposes the current list and builds a
 * new one from SearchQuery and SortType. It runs on each SearchQuery change, after a new sort is
 * picked, on resume, and on a market change when a derived class sets
 * RefreshCollectionsOnMarketIdChanged. Pausing disposes the list and leaves it null until resume.
 * Card commands push pages that carry the market id; the schedule and more-actions pages also get
 * the plan item id and the market's dates from MarketViewModel.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Base of the market plan list page models (lifted from MarketPlanTabViewModel): one live list of the
/// plan's items, filtered by SearchQuery and ordered by SortType (grouped by building and floor for the
/// building sorts), and the item commands.
/// </summary>
public abstract partial class MarketPlansBaseModel : BaseMarketTabViewModel
{
    protected readonly IMarketPlanService _marketPlanService;
    protected readonly IBrandService _brandService;

    /// <summary>
    /// Untyped because it holds either a flat card collection or a grouped one. It is null while
    /// paused, when no market or user is set, or when creation failed, because disposal nulls it
    /// before the rebuild.
    /// </summary>
    [ObservableProperty]
    private IObservableDisposableCollection? collectionItems;

    [ObservableProperty]
    private MarketPlanSortType sortType;

    [ObservableProperty]
    private string searchQuery = string.Empty;

    [ObservableProperty]
    private bool isSearchFilterVisible = true;

    protected MarketPlansBaseModel(ILogger logger, IDataSourceManager dataSourceManager, IAlertService alertService,
        IAppStateManager appStateManager, IAppNavigation appNavigation, ILiveService liveService,
        IMarketService marketService, IMarketPlanService marketPlanService, IExceptionHandlerService exceptionHandlerService,
        IBrandService brandService, ISyncService syncService)
        : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService,
            exceptionHandlerService, syncService)
    {
        _marketPlanService = marketPlanService;
        _brandService = brandService;
    }

    /// <summary>
    /// When true, a change of the selected market rebuilds the list.
    /// </summary>
    protected bool RefreshCollectionsOnMarketIdChanged { get; set; }

    /// <summary>
    /// Base runs first. The logo is updated before the list is rebuilt, and both steps are skipped
    /// unless a derived class has set the flag.
    /// </summary>
    protected override void OnMarketIdChanged()
    {
        base.OnMarketIdChanged();

        if (RefreshCollectionsOnMarketIdChanged)
        {
            UpdateMarketLogoUrl();
            RefreshCollectionItems();
        }
    }

    /// <summary>
    /// Runs once per distinct value assigned, so typing "a", "ab", "abc" rebuilds the list three
    /// times.
    /// </summary>
    partial void OnSearchQueryChanged(string value) => RefreshCollectionItems();

    protected override void OnPausing(object? sender, EventArgs e)
    {
        // The list is disposed before the base handler runs; OnResumed rebuilds it after its base
        // handler.
        DisposeCollectionItems();
        base.OnPausing(sender, e);
    }

    protected override void OnResumed(object? sender, EventArgs e)
    {
        base.OnResumed(sender, e);
        RefreshCollectionItems();
    }

    protected void RefreshCollectionItems()
    {
        // Disposal comes first, so a missing market or user leaves CollectionItems null rather
        // than showing a stale list.
        DisposeCollectionItems();

        if (Id is not { } marketId || appStateManager.AppState?.User is not { } user)
        {
            return;
        }

        try
        {
            IsBusy = true;
            // The two building sorts produce a grouped collection, with a group made from each
            // card's BuildingId and FloorNumber. Any other sort produces a flat list. Both kinds
            // pass the current SearchQuery and SortType to the service.
            CollectionItems = SortType is MarketPlanSortType.BuildingAscendingFloorAscending or MarketPlanSortType.BuildingDescendingFloorDescending
                ? _liveService.CreateLiveGroupCollection<IMarketPlanTabItemDataModel, MarketPlanItemCard, MarketPlanItemModelGroup>(
                    _marketPlanService.GetMarketPlanTabGroups(user, marketId, SearchQuery, SortType), Logger,
                    (dataModel, _) => new MarketPlanItemCard(dataModel, _brandService.BrandNames),
                    (card, _) => new MarketPlanItemModelGroup(card.BuildingId, card.FloorNumber), OnError)
                : _liveService.CreateLiveCollection(
                    _marketPlanService.GetMarketPlanTabItems(user, marketId, SearchQuery, SortType), Logger,
                    (dataModel, _) => new MarketPlanItemCard(dataModel, _brandService.BrandNames), OnError);
        }
        catch (Exception ex)
        {
            // Failures only raise an alert here; the finally block still clears IsBusy.
            Alert(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void DisposeCollectionItems()
    {
        CollectionItems?.Dispose();
        CollectionItems = null;
    }

    [RelayCommand]
    private void ShowSortTypeSelector()
    {
        // SortType has no change hook, so the callback both sets the chosen sort and rebuilds the
        // list itself.
        appNavigation.Push<MarketPlanSortSelectorViewModel, MarketPlanSortType>(new Dictionary<string, object>
        {
            { QueryParameterNames.MarketId, MarketId },
            { QueryParameterNames.InitialValue, SortType }
        }, sortType =>
        {
            SortType = sortType;
            RefreshCollectionItems();
        });
    }

    [RelayCommand]
    private void AddToPlan()
    {
        appNavigation.Push<AddMarketPlanViewModel>(new Dictionary<string, object> { { QueryParameterNames.MarketId, MarketId } });
    }

    [RelayCommand]
    private void SelectMarketPlan(MarketPlanItemCard card)
    {
        appNavigation.Push<ExhibitorProfilePageModel>(new Dictionary<string, object>
        {
            { QueryParameterNames.MarketId, MarketId },
            { QueryParameterNames.ExhibitorId, card.ExhibitorId }
        });
    }

    /// <summary>
    /// Opens the same schedule page as ScheduleMenu.
    /// </summary>
    [RelayCommand]
    private void ScheduleInteraction(MarketPlanItemCard card) => ScheduleMenu(card);

    [RelayCommand]
    private void ScheduleMenu(MarketPlanItemCard card) => PushWithPlanItem<MarketPlanScheduleViewModel>(card, false);

    [RelayCommand]
    private void MoreActionsMenu(MarketPlanItemCard card) => PushWithPlanItem<MarketPlanMoreActionsViewModel>(card, true);

    [RelayCommand]
    private void MarkAsVisited(MarketPlanItemCard card) => _marketPlanService.SetMarketPlanItemAsVisited(card.MarketPlanItemId);

    private void PushWithPlanItem<TBasePageModel>(MarketPlanItemCard card, bool withVisited) where TBasePageModel : BasePageModel
    {
        // Nothing is pushed unless MarketViewModel has both dates and the card has a plan item id.
        if (MarketViewModel.FromDate is not { } fromDate || MarketViewModel.ToDate is not { } toDate || card.MarketPlanItemId is null)
        {
            return;
        }

        var parameters = new Dictionary<string, object>
        {
            { QueryParameterNames.MarketId, MarketId },
            { QueryParameterNames.MarketPlanItemId, card.MarketPlanItemId },
            { QueryParameterNames.MarketFromDate, fromDate.Date },
            { QueryParameterNames.MarketToDate, toDate.Date }
        };

        if (withVisited)
        {
            // Only the more-actions page receives the card's visited state; the schedule page is
            // pushed with withVisited false.
            parameters.Add(QueryParameterNames.MarketVisited, card.Visited);
        }

        appNavigation.Push<TBasePageModel>(parameters);
    }
}

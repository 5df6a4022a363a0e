/*
 * Drives a market plan tab with two sub-tabs: all plan items, and the user's schedule for one day
 * picked from a seven-day strip. Each sub-tab owns a disposable live collection that the live
 * service builds from a market plan service query combining the market Id, the search text and
 * that sub-tab's sort type, plus the chosen day for the schedule. Each sub-tab is filled the first
 * time it is selected, and a market change resets those flags and disposes both collections. Day
 * selection, search, sort choice and app resume all go through RefreshCollections, which rebuilds
 * only the visible collection unless asked to rebuild both.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Infrastructure.Logging;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Represents the ViewModel that back the market plan tab.
/// <see cref="BaseMarketTabViewModel"/>
/// </summary>
public partial class MarketPlanTabViewModel : BaseMarketTabViewModel
{
    /// <summary>
    /// Seven-day strip for the schedule sub-tab, built once per market by CreateScheduleDatesRange;
    /// null until that sub-tab is first shown, or when no days could be built.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<MarketScheduleDay> _scheduleDays;

    /// <summary>
    /// Live collection for the all-plans sub-tab; null while disposed, while paused, or when Id was
    /// null at refresh time.
    /// </summary>
    [ObservableProperty]
    private IObservableDisposableCollection _viewAllCollectionItems;

    /// <summary>
    /// Live collection for the schedule sub-tab, always built for a single day.
    /// </summary>
    [ObservableProperty]
    private IObservableDisposableCollection _myScheduleCollectionItems;

    /// <summary>
    /// Sort applied to the all-plans sub-tab; each sub-tab keeps its own sort so switching tabs
    /// does not change the other.
    /// </summary>
    [ObservableProperty]
    private MarketPlanSortType _allPlansSortType;

    [ObservableProperty]
    private MarketPlanSortType _mySchedulePlansSortType;

    [ObservableProperty]
    private string _searchQuery = string.Empty;

    /// <summary>
    /// Index into ScheduleDays; changes are validated and applied in OnPropertyChanged.
    /// </summary>
    [ObservableProperty]
    private int _selectedIndex;

    [ObservableProperty]
    private bool _searching;

    /// <summary>
    /// Starts at -1 so the first SelectSubTab call, with any index, is not ignored by its
    /// same-index check.
    /// </summary>
    [ObservableProperty]
    private int _selectedSubTab = -1;

    /// <summary>
    /// The all-plans sub-tab is the visible one by default.
    /// </summary>
    [ObservableProperty]
    private bool _isSubTabAllVisible = true;

    [ObservableProperty]
    private bool _isSubTabScheduledVisible;

    /// <summary>
    /// Last accepted day index, used to clear the old day's Selected flag and to revert a pick of a
    /// disabled day; -1 means no day accepted yet.
    /// </summary>
    private int _oldSelectedIndex = -1;

    /// <summary>
    /// Set when the sub-tab is first filled so later switches reuse the live collection instead of
    /// rebuilding it; cleared on market change.
    /// </summary>
    private bool _isViewAllSubtabInitialized;

    private bool _isMyScheduleSubtabInitialized;

    private readonly IMarketPlanService _marketPlanService;
    
    private readonly IBrandService _brandService;

    /// <summary>
    /// Initializes a new instance of the <see cref="MarketPlanTabViewModel"/> class.
    /// </summary>
    public MarketPlanTabViewModel(
        ILogger<MarketPlanTabViewModel> logger,
        IDataSourceManager dataSourceManager,
        IAlertService alertService,
        IAppStateManager appStateManager,
        IAppNavigation appNavigation,
        ILiveService liveService,
        IMarketService marketService,
        IMarketPlanService marketPlanService,
        IExceptionHandlerService exceptionHandlerService,
        IBrandService brandService,
        ISyncService syncService)
        : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
    {
        _marketPlanService = marketPlanService;
        _brandService = brandService;
    }

    /// <inheritdoc />
    protected override void OnMarketIdChanged()
    {
        base.OnMarketIdChanged();
        // Clearing both flags and setting SelectedSubTab to -1 lets the next SelectSubTab("0")
        // pass its guards and fill the tab for the new market.
        _isViewAllSubtabInitialized = false;
        _isMyScheduleSubtabInitialized = false;
        SelectedSubTab = -1;
        UpdateMarketLogoUrl();
        // Collections are disposed before the search is cleared; if the query was not empty,
        // clearing it raises OnSearchQueryChanged, which rebuilds the visible all-plans collection
        // for the new market straight away.
        DisposeCollectionItems();
        SearchQuery = string.Empty;
        Searching = false;
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MarketViewModel))
        {
            // Auto-selects the all-plans sub-tab once market data arrives, but only if neither
            // sub-tab has been filled yet.
            if (!_isViewAllSubtabInitialized && !_isMyScheduleSubtabInitialized)
            {
                SelectSubTab("0");
            }
        }
        else if (e.PropertyName == nameof(SelectedIndex) && ScheduleDays != null
                 && SelectedIndex >= 0 && SelectedIndex < ScheduleDays.Count)
        {
            // A disabled day is refused by restoring the previous index; the nested notification
            // sees the restored value equal to _oldSelectedIndex and only forwards it to the base,
            // while the return keeps the refused value from being forwarded.
            if (ScheduleDays[SelectedIndex].Disabled && _oldSelectedIndex > -1)
            {
                SelectedIndex = _oldSelectedIndex;
                return;
            }
            
            // Check if the selection is different from the last index
            if (SelectedIndex != _oldSelectedIndex)
            {
                // Deselect the previous item
                if (_oldSelectedIndex > -1 && _oldSelectedIndex < ScheduleDays.Count)
                {
                    ScheduleDays[_oldSelectedIndex].Selected = false;
                }

                // Select the current item
                var item = ScheduleDays[SelectedIndex];
                item.Selected = true;

                // Update the last selected index
                _oldSelectedIndex = SelectedIndex;
                // Rebuilds only the visible collection; the schedule collection uses the newly
                // selected day's date.
                RefreshCollections(false, item.Date);
            }
        }

        base.OnPropertyChanged(e);
    }

    partial void OnSearchQueryChanged(string value)
    {
        // No date is passed, so only the all-plans collection can be rebuilt here, and only while
        // its sub-tab is visible.
        RefreshCollections(false);
    }

    /// <summary>
    /// Rebuilds the all-plans collection when its sub-tab is visible or bothCollections is true;
    /// the schedule collection follows the same rule but also needs a date, so a null
    /// dateTimeOffset leaves it untouched.
    /// </summary>
    private void RefreshCollections(bool bothCollections, DateTimeOffset? dateTimeOffset = null)
    {
        if (IsSubTabAllVisible || bothCollections)
        {
            DisposeViewAllCollectionItems();
            // The two building-and-floor sorts use grouped collections; every other sort
            // uses a flat list.
            switch (AllPlansSortType)
            {
                case MarketPlanSortType.BuildingAscendingFloorAscending:
                case MarketPlanSortType.BuildingDescendingFloorDescending:
                    RefreshAllMarketPlanItemGroups();
                    break;
                default:
                    RefreshAllMarketPlanItems();
                    break;
            }
        }
        
        // With no date, the schedule collection is neither disposed nor rebuilt.
        if ((IsSubTabScheduledVisible || bothCollections) && dateTimeOffset != null)
        {
            DisposeMyScheduleCollectionItems();
            switch (MySchedulePlansSortType)
            {
                case MarketPlanSortType.BuildingAscendingFloorAscending:
                case MarketPlanSortType.BuildingDescendingFloorDescending:
                    RefreshMyScheduleMarketPlanItemGroups(dateTimeOffset.Value);
                    break;
                default:
                    RefreshMyScheduleMarketPlanItems(dateTimeOffset.Value);
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the grouped all-plans collection; with a null Id nothing is built, and errors are
    /// logged and alerted while IsBusy is always reset in finally.
    /// </summary>
    private void RefreshAllMarketPlanItemGroups()
    {
        try
        {
            if (Id != null)
            {
                IsBusy = true;
                ViewAllCollectionItems?.Dispose();
                ViewAllCollectionItems = _liveService.CreateLiveGroupCollection<IMarketPlanTabItemDataModel, MarketPlanItemCard, MarketPlanItemModelGroup>(
                    _marketPlanService.GetMarketPlanTabGroups(appStateManager.AppState.User, Id.Value, SearchQuery, AllPlansSortType), 
                    Logger,
                    (dataModel, _) => ToMarketPlanItemCard(dataModel), 
                    GetGroupModel,
                    OnError);
            }   
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            Alert(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    /// <summary>
    /// Flat counterpart of RefreshAllMarketPlanItemGroups; on error it alerts without logging.
    /// </summary>
    private void RefreshAllMarketPlanItems()
    {
        try
        {
            if (Id != null)
            {
                IsBusy = true;
                ViewAllCollectionItems?.Dispose();
                ViewAllCollectionItems = _liveService.CreateLiveCollection(
                    _marketPlanService.GetMarketPlanTabItems(appStateManager.AppState.User, Id.Value, SearchQuery, AllPlansSortType),
                    Logger,
                    (dataModel, _) => ToMarketPlanItemCard(dataModel),
                    OnError);
            }   
        }
        catch (Exception ex)
        {
            Alert(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    /// <summary>
    /// Grouped schedule query restricted to the given day, using the schedule sub-tab's own sort
    /// type.
    /// </summary>
    private void RefreshMyScheduleMarketPlanItemGroups(DateTimeOffset dateTimeOffset)
    {
        try
        {
            if (Id != null)
            {
                IsBusy = true;
                MyScheduleCollectionItems?.Dispose();
                MyScheduleCollectionItems = _liveService.CreateLiveGroupCollection<IMarketPlanTabItemDataModel, MarketPlanItemCard, MarketPlanItemModelGroup>(
                    _marketPlanService.GetMarketPlanTabGroups(appStateManager.AppState.User, Id.Value, SearchQuery, MySchedulePlansSortType, dateTimeOffset), 
                    Logger,
                    (dataModel, _) => ToMarketPlanItemCard(dataModel), 
                    GetGroupModel,
                    OnError);
            }   
        }
        catch (Exception ex)
        {
            Alert(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    /// <summary>
    /// Flat schedule query restricted to the given day.
    /// </summary>
    private void RefreshMyScheduleMarketPlanItems(DateTimeOffset dateTimeOffset)
    {
        try
        {
            if (Id != null)
            {
                IsBusy = true;
                MyScheduleCollectionItems?.Dispose();
                MyScheduleCollectionItems = _liveService.CreateLiveCollection(
                    _marketPlanService.GetMarketPlanTabItems(appStateManager.AppState.User, Id.Value, SearchQuery, MySchedulePlansSortType, dateTimeOffset),
                    Logger,
                    (dataModel, _) => ToMarketPlanItemCard(dataModel),
                    OnError);
            }   
        }
        catch (Exception ex)
        {
            Alert(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Every card is built with the brand service's current brand names.
    /// </summary>
    private MarketPlanItemCard ToMarketPlanItemCard(IMarketPlanTabItemDataModel dataModel)
    {
        return new MarketPlanItemCard(dataModel, _brandService.BrandNames);
    }

    /// <summary>
    /// Cards are grouped by building and floor; the index argument is not used.
    /// </summary>
    private MarketPlanItemModelGroup GetGroupModel(MarketPlanItemCard dataModel, int index)
    {
        return new MarketPlanItemModelGroup(dataModel.BuildingId, dataModel.FloorNumber);
    }

    /// <inheritdoc />
    protected override void OnPausing(object sender, System.EventArgs e)
    {
        // Live collections are released while the app is paused and rebuilt in OnResumed.
        DisposeCollectionItems();
        base.OnPausing(sender, e);
    }

    /// <inheritdoc />
    protected override void OnResumed(object sender, System.EventArgs e)
    {
        base.OnResumed(sender, e);
        // Passes true to rebuild both collections regardless of the visible sub-tab; when
        // ScheduleDays is null the date is null, so only the all-plans collection comes back.
        RefreshCollections(true, ScheduleDays?[SelectedIndex].Date);
    }

    private void DisposeViewAllCollectionItems()
    {
        if (ViewAllCollectionItems != null)
        {
            ViewAllCollectionItems.Dispose();
            ViewAllCollectionItems = null;
        }
    }
    
    private void DisposeMyScheduleCollectionItems()
    {
        if (MyScheduleCollectionItems != null)
        {
            MyScheduleCollectionItems.Dispose();
            MyScheduleCollectionItems = null;
        }
    }

    private void DisposeCollectionItems()
    {
        DisposeViewAllCollectionItems();
        DisposeMyScheduleCollectionItems();
    }

    /// <summary>
    /// Always yields seven consecutive days from fromDate; days past the market's length are
    /// disabled. Example: from Monday to Wednesday gives (2 + 1) = 3 enabled days, Thursday to
    /// Sunday disabled, and if today is Tuesday that day is selected. A null toDate disables all
    /// seven; a null fromDate yields an empty collection.
    /// </summary>
    private ObservableCollection<MarketScheduleDay> CreateScheduleDatesRange(DateTimeOffset? fromDate, DateTimeOffset? toDate)
    {
        int disabledScheduleDaysCount = 0;
        if (toDate != null && fromDate != null)
        {
            disabledScheduleDaysCount = Convert.ToInt32((toDate.Value.Date - fromDate.Value.Date).TotalDays + 1);
        }

        var scheduleDatesRange = new List<MarketScheduleDay>();
        if (fromDate != null)
        {
            for (var i = 0; i < 7; i++)
            {
                var date = fromDate.Value.Date.AddDays(i);
                var isDisabled = i >= disabledScheduleDaysCount;
                scheduleDatesRange.Add(new MarketScheduleDay 
                {
                    Date = date,
                    Selected = DateTime.Now.Date == date.Date && !isDisabled,
                    Disabled = isDisabled
                });
            }   
        }

        // When today is not an enabled day, the first day is selected instead, even if every day
        // is disabled.
        if (scheduleDatesRange.Count > 0 && scheduleDatesRange.All(x => !x.Selected))
        {
            scheduleDatesRange[0].Selected = true;
        }

        return new ObservableCollection<MarketScheduleDay>(scheduleDatesRange);
    }

    [RelayCommand]
    private void SelectMarketPlan(MarketPlanItemCard card)
    {
        // The market id comes from the navigation route rather than Id; without a selected market
        // the tap does nothing.
        if (appStateManager.AppState?.NavigationRoute is { SelectedMarketId: not null })
        {
            appNavigation.Push<ExhibitorProfilePageModel>(new Dictionary<string, object> 
            { 
                { "MarketId", appStateManager.AppState.NavigationRoute.SelectedMarketId.Value },
                { "ExhibitorId", card.ExhibitorId }
            });   
        }
    }
    
    [RelayCommand]
    private void ScheduleMenu(MarketPlanItemCard card)
    {
        // Both market dates must be set before the route is checked; a missing one throws
        // ArgumentNullException.
        ArgumentNullException.ThrowIfNull(MarketViewModel.FromDate);
        ArgumentNullException.ThrowIfNull(MarketViewModel.ToDate);
        
        if (appStateManager.AppState?.NavigationRoute is { SelectedMarketId: not null } && card.MarketPlanItemId != null)
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.Click);
            appNavigation.Push<MarketPlanScheduleViewModel>(new Dictionary<string, object> 
            { 
                { "MarketId", appStateManager.AppState.NavigationRoute.SelectedMarketId.Value },
                { "MarketPlanItemId", card.MarketPlanItemId },
                { "MarketFromDate", MarketViewModel.FromDate.Value.Date },
                { "MarketToDate", MarketViewModel.ToDate.Value.Date },
            });
        }
    }
    
    [RelayCommand]
    private void MoreActionsMenu(MarketPlanItemCard card)
    {
        ArgumentNullException.ThrowIfNull(MarketViewModel.FromDate);
        ArgumentNullException.ThrowIfNull(MarketViewModel.ToDate);
        
        // Also passes the card's visited state so the actions page can reflect it.
        if (appStateManager.AppState?.NavigationRoute is { SelectedMarketId: not null } && card.MarketPlanItemId != null)
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.Click);
            appNavigation.Push<MarketPlanMoreActionsViewModel>(new Dictionary<string, object> 
            { 
                { "MarketId", appStateManager.AppState.NavigationRoute.SelectedMarketId.Value },
                { "MarketPlanItemId", card.MarketPlanItemId },
                { "MarketFromDate", MarketViewModel.FromDate.Value.Date },
                { "MarketToDate", MarketViewModel.ToDate.Value.Date },
                { "MarketVisited", card.Visited }
            });   
        }
    }
    
    [RelayCommand]
    private void MarkAsVisited(MarketPlanItemCard card)
    {
        try
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.Click);
            // Errors from marking the item are logged and alerted instead of propagating out of
            // the command.
            _marketPlanService.SetMarketPlanItemAsVisited(card.MarketPlanItemId);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            Alert(ex);
        }
    }

    [RelayCommand]
    private void ShowSortTypeSelector()
    {
        if (appStateManager.AppState?.NavigationRoute is not { SelectedMarketId: not null })
        {
            return;
        }
        
        var data = new Dictionary<string, object>
        {
            { "MarketId", appStateManager.AppState.NavigationRoute.SelectedMarketId.Value }
        };

        // The selector opens with the sort of whichever sub-tab is visible; with neither visible,
        // no initial value is sent.
        if (IsSubTabAllVisible)
        {
            data.Add("InitialValue", AllPlansSortType);
        }
        else if (IsSubTabScheduledVisible)
        {
            data.Add("InitialValue", MySchedulePlansSortType);
        }
       
        appNavigation.Push<MarketPlanSortSelectorViewModel, MarketPlanSortType>(data, sortType =>
        {
            // The chosen sort goes to the sub-tab visible when the selector returns, not
            // necessarily the one that opened it.
            if (IsSubTabAllVisible)
            {
                AllPlansSortType = sortType;
                RefreshCollections(false);
            }
            else if (IsSubTabScheduledVisible && ScheduleDays != null)
            {
                MySchedulePlansSortType = sortType;
                // Uses the day marked Selected by the index handling, so the rebuilt schedule
                // stays on that day.
                var scheduleDay = ScheduleDays.First(x => x.Selected);
                RefreshCollections(false, scheduleDay.Date);
            }
        });   
    }
    
    [RelayCommand]
    private void AddToPlan()
    {
        if (appStateManager.AppState?.NavigationRoute is not { SelectedMarketId: not null })
        {
            return;
        }
        
        HapticFeedback.Default.Perform(HapticFeedbackType.Click);
        appNavigation.Push<AddMarketPlanViewModel>(new Dictionary<string, object>
        { 
            { "MarketId", appStateManager.AppState.NavigationRoute.SelectedMarketId.Value }
        });
    }

    [RelayCommand]
    private void CancelSearch()
    {
        // Setting the query raises OnSearchQueryChanged, which rebuilds the visible all-plans
        // collection.
        SearchQuery = string.Empty;
    }

    [RelayCommand]
    private void SelectSubTab(string tabIndex)
    {
        // The index arrives as a string; text that is not an integer is ignored, 0 shows all plans
        // and any other integer shows the schedule.
        if (!int.TryParse(tabIndex, out var index))
        {
            return;
        }

        if (SelectedSubTab == index)
        {
            return;
        }

        SelectedSubTab = index;
        if (index == 0)
        {
            IsSubTabAllVisible = true;
            IsSubTabScheduledVisible = false;
            if (!_isViewAllSubtabInitialized)
            {
                _isViewAllSubtabInitialized = true;
                RefreshCollections(false);
            }
        }
        else
        {
            IsSubTabAllVisible = false;
            IsSubTabScheduledVisible = true;
            if (!_isMyScheduleSubtabInitialized)
            {
                _isMyScheduleSubtabInitialized = true;
                // The day strip is built once per market; a later market change resets the flag so
                // it is rebuilt.
                ScheduleDays = CreateScheduleDatesRange(MarketViewModel.FromDate, MarketViewModel.ToDate);
                var scheduleDay = ScheduleDays.FirstOrDefault(msd => msd.Selected);
                if (scheduleDay == null)
                {
                    // With no selectable day (a null start date), the strip is cleared and the
                    // schedule stays empty; the flag is already set, so no retry happens until the
                    // market changes.
                    ScheduleDays = null;
                    return;
                }
                // Setting SelectedIndex may itself trigger a refresh through OnPropertyChanged; if
                // the index already held this value no notification fires, so the explicit refresh
                // below covers that case.
                SelectedIndex = ScheduleDays.IndexOf(scheduleDay);
                _oldSelectedIndex = SelectedIndex;
                RefreshCollections(false, scheduleDay.Date);
            }
        }
    }
}

using System.Collections.Specialized;
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Helpers;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// The Search tab: the market's brands narrowed by the applied search text and by the filters
/// carried in the tab's route parameters (filter name → value paths, see FilterHelper), grouped by
/// first letter for the quick scroll.
/// </summary>
public partial class MarketSearchTabViewModel : BaseMarketTabViewModel
{
    private readonly IBrandService _brandService;
    private readonly IFilterService _filterService;
    private readonly IMarketPlanService _marketPlanService;

    private IObservableDisposableGroupCollection<IBrandDetailDataModel, BrandCard, BrandCardGroup>? _brandCardGroups;
    private IDictionary<string, object>? _appliedRouteParameters;

    [ObservableProperty]
    private double quickScrollItemHeight;

    [ObservableProperty]
    private bool searching;

    [ObservableProperty]
    private bool isSearchFilterVisible = true;

    [ObservableProperty]
    private IList<FilterData> filters = [];

    [ObservableProperty]
    private int filterCount;

    [ObservableProperty]
    private string appliedSearchQuery = string.Empty;

    [ObservableProperty]
    private string searchBarText = string.Empty;

    public MarketSearchTabViewModel(ILogger<MarketSearchTabViewModel> logger, IDataSourceManager dataSourceManager, IAlertService alertService,
        IAppStateManager appStateManager, IAppNavigation appNavigation, ILiveService liveService, IMarketService marketService,
        IExceptionHandlerService exceptionHandlerService, ISyncService syncService, IBrandService brandService,
        IFilterService filterService, IMarketPlanService marketPlanService)
        : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService,
            exceptionHandlerService, syncService)
    {
        _brandService = brandService;
        _filterService = filterService;
        _marketPlanService = marketPlanService;
    }

    /// <summary>
    /// The page subscribes to these once, so the instances are never replaced.
    /// </summary>
    public BetterObservableCollection<QuickScrollItem> QuickScrollItems { get; } = [];

    /// <summary>
    /// Flat list of the brand cards; QuickScrollItem.Index points into it.
    /// </summary>
    public BetterObservableCollection<BrandCard> BrandCards { get; } = [];

    /// <summary>
    /// The filter button gives way to the cancel button while the search bar is in use.
    /// </summary>
    public void SetFilterButtonVisibility() => IsSearchFilterVisible = !Searching;

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        // A new route for the tab (the filter pages' results, a tab switch, a deep link) brings its
        // own filters; coming back from a pushed page keeps the ones applied.
        var routeParameters = appStateManager.AppState?.NavigationRoute.RouteParameters;
        if (Id is null || routeParameters is null || ReferenceEquals(routeParameters, _appliedRouteParameters))
        {
            return;
        }

        try
        {
            _appliedRouteParameters = routeParameters;
            Filters = FilterHelper.GetSelectedFilterDatas(_filterService.GetFilters(MarketId), routeParameters, Logger).ToList();
            FilterCount = Filters.Count;
            RefreshBrandCards();
        }
        catch (Exception e)
        {
            exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }

    protected override void OnMarketIdChanged()
    {
        // Another market's filters do not apply; the next appearing reads the route again.
        _appliedRouteParameters = null;
        Filters = [];
        FilterCount = 0;
        DisposeBrandCardGroups();
        BrandCards.SetRange([]);
        QuickScrollItems.SetRange([]);
    }

    [RelayCommand]
    private void ApplySearchQuery()
    {
        var searchQuery = SearchBarText ?? string.Empty;
        if (searchQuery == AppliedSearchQuery)
        {
            return;
        }

        AppliedSearchQuery = searchQuery;
        RefreshBrandCards();
    }

    [RelayCommand]
    private void CancelSearch()
    {
        SearchBarText = string.Empty;
        Searching = false;
        SetFilterButtonVisibility();
        ApplySearchQuery();
    }

    [RelayCommand]
    private void ShowSearchFilter()
    {
        // The filter page starts from the filters of this tab's route and counts results for the
        // applied search text.
        var parameters = new Dictionary<string, object>(_appliedRouteParameters ?? new Dictionary<string, object>())
        {
            [nameof(AppliedSearchQuery)] = AppliedSearchQuery
        };
        appNavigation.Push<SearchFilterViewModel>(parameters);
    }

    [RelayCommand]
    private void SelectedBrandCard(BrandCard brandCard)
    {
        appNavigation.Push<ExhibitorProfilePageModel>(new Dictionary<string, object>
        {
            { QueryParameterNames.MarketId, brandCard.MarketId },
            { QueryParameterNames.ExhibitorId, brandCard.ExhibitorId },
            { QueryParameterNames.BrandId, brandCard.BrandId }
        });
    }

    [RelayCommand]
    private void AddBrandToPlan(BrandCard brandCard)
    {
        try
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.Click);

            var userId = appStateManager.AppState.User.Id;
            _marketPlanService.AddBrandToMarketPlan(userId, brandCard.MarketId, brandCard.BrandId);
            Logger.LogBrandAddedToPlan(userId, brandCard.MarketId, brandCard.ExhibitorId, brandCard.BrandId);
            WeakReferenceMessenger.Default.Send(new ShowroomAddedRemovedToPlanMessage(brandCard.ExhibitorId));
        }
        catch (Exception ex)
        {
            exceptionHandlerService.HandleThrownException(ex);
            Alert(ex);
        }
    }

    [RelayCommand]
    private void RemoveBrandFromPlan(BrandCard brandCard)
    {
        try
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.Click);

            _marketPlanService.RemoveBrandFromMarketPlan(appStateManager.AppState.User.Id, brandCard.MarketId, brandCard.BrandId);
            WeakReferenceMessenger.Default.Send(new ShowroomAddedRemovedToPlanMessage(brandCard.ExhibitorId));
        }
        catch (Exception ex)
        {
            exceptionHandlerService.HandleThrownException(ex);
            Alert(ex);
        }
    }

    /// <summary>
    /// Replaces the live query with one for the current market, search text and filters.
    /// </summary>
    private void RefreshBrandCards()
    {
        try
        {
            IsBusy = true;
            DisposeBrandCardGroups();

            if (appStateManager.AppState?.User is not { } user || Id is not { } marketId)
            {
                return;
            }

            _brandCardGroups = _liveService.CreateLiveGroupCollection<IBrandDetailDataModel, BrandCard, BrandCardGroup>(
                _brandService.GetBrandsDirectoryPageItems(user, marketId, AppliedSearchQuery, Filters), Logger,
                (dataModel, _) => new BrandCard(dataModel),
                (brandCard, index) => new BrandCardGroup(index, brandCard.FirstCharacterOfBrandName), OnError);
            _brandCardGroups.CollectionChanged += BrandCardGroups_CollectionChanged;
            BrandCardGroups_CollectionChanged(_brandCardGroups, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        catch (Exception e)
        {
            exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Flattens the letter groups into BrandCards and gives each letter the index of its first card.
    /// </summary>
    private void BrandCardGroups_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (!ReferenceEquals(sender, _brandCardGroups) || _brandCardGroups is null)
        {
            return;
        }

        var brandCards = new List<BrandCard>();
        var quickScrollItems = new List<QuickScrollItem>();
        foreach (var brandCardGroup in _brandCardGroups)
        {
            if (brandCardGroup.FirstCharacterOfBrandName is { } firstCharacter)
            {
                quickScrollItems.Add(new QuickScrollItem { FirstCharacter = firstCharacter, Index = brandCards.Count });
            }

            brandCards.AddRange(brandCardGroup);
        }

        BrandCards.SetRange(brandCards);
        QuickScrollItems.SetRange(quickScrollItems);
    }

    private void DisposeBrandCardGroups()
    {
        if (_brandCardGroups is not null)
        {
            _brandCardGroups.CollectionChanged -= BrandCardGroups_CollectionChanged;
            _brandCardGroups.Dispose();
            _brandCardGroups = null;
        }
    }

    protected override void OnPausing(object? sender, EventArgs e)
    {
        // Like AddMarketPlanViewModel: the live query stops while paused and is rebuilt on resume.
        DisposeBrandCardGroups();

        base.OnPausing(sender, e);
    }

    protected override void OnResumed(object? sender, EventArgs e)
    {
        base.OnResumed(sender, e);

        if (_appliedRouteParameters is not null)
        {
            RefreshBrandCards();
        }
    }

    public override void Dispose()
    {
        DisposeBrandCardGroups();

        base.Dispose();
    }
}

/*
 * Keeps one FilterModel per filter of the market, plus a count of the brands that match the
 * current selection. On the first appearing it reads the market id, the search text and the
 * selected filters from the navigation route and builds the models from them. From then on, every
 * appearing, toggle and clear recounts through UpdateResults. Boolean filters flip in place; the
 * others open FilterViewModel. CloseModal turns the models back into route parameters for the
 * Search tab.
 */
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Helpers;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// All filters of the market. The selections arrive as route parameters from the Search tab and go
/// back to it as route parameters when the page closes; a filter with values is edited on the
/// FilterPage, which gets the FilterModel itself and changes it in place.
/// </summary>
public partial class SearchFilterViewModel : BasePageModel, ITransientViewModel
{
    private readonly IAppNavigation _appNavigation;
    private readonly IBrandService _brandService;
    private readonly IFilterService _filterService;
    private readonly IExceptionHandlerService _exceptionHandlerService;

    /// <summary>
    /// Set only on a first appearing that has a selected market; until then counts run with market
    /// 0 and empty search text.
    /// </summary>
    private int _marketId;
    private string _searchQuery = string.Empty;

    [ObservableProperty]
    private BetterObservableCollection<FilterModel> filterModels = [];

    [ObservableProperty]
    private bool isAnyFilterSelected;

    [ObservableProperty]
    private int brandCount;

    public SearchFilterViewModel(ILogger<SearchFilterViewModel> logger, IDataSourceManager dataSourceManager, IAlertService alertService,
        IAppNavigation appNavigation, IBrandService brandService, IFilterService filterService, IExceptionHandlerService exceptionHandlerService)
        : base(logger, dataSourceManager, alertService)
    {
        _appNavigation = appNavigation;
        _brandService = brandService;
        _filterService = filterService;
        _exceptionHandlerService = exceptionHandlerService;
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        try
        {
            // Later appearings skip this block, so models that were edited in place are not
            // rebuilt from the route parameters.
            if (firstAppearing && AppStateManager.AppState?.NavigationRoute is { SelectedMarketId: { } marketId } navigationRoute)
            {
                _marketId = marketId;
                if (navigationRoute.RouteParameters.TryGetValue(nameof(MarketSearchTabViewModel.AppliedSearchQuery), out var searchQuery))
                {
                    // A value that is not a string leaves the search text empty.
                    _searchQuery = searchQuery as string ?? string.Empty;
                }

                var filterDatas = _filterService.GetFilters(marketId);
                // The route's selections are matched against the market's filter list. They are
                // then keyed into a dictionary, which ConstructFilterModels uses to mark models as
                // selected.
                var selections = FilterHelper.GetSelectedFilterDatas(filterDatas, navigationRoute.RouteParameters, Logger);
                FilterModels = FilterHelper.ConstructFilterModels(filterDatas, selections.ToSelectionsDictionary());
            }

            // Also after the FilterPage, which changed a FilterModel in place.
            UpdateResults();
        }
        catch (Exception e)
        {
            _exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }

    [RelayCommand]
    private void FilterSelected(FilterModel filterModel)
    {
        // A boolean filter has no values to choose from, so it flips and recounts at once.
        if (filterModel.IsBoolean)
        {
            filterModel.IsSelected = !filterModel.IsSelected;
            UpdateResults();
            return;
        }

        // SelectedFilterName names the filter. Changes made on that page are counted by
        // UpdateResults when this page appears again.
        _appNavigation.Push<FilterViewModel>(new Dictionary<string, object>
        {
            { QueryParameterNames.SelectedFilterName, filterModel.FilterName },
            { QueryParameterNames.InitialValue, filterModel }
        });
    }

    [RelayCommand]
    private void ClearAllFilters()
    {
        // Deselects each top-level model and each of its direct values; a null FilterValues counts
        // as empty.
        foreach (var filterModel in FilterModels)
        {
            filterModel.IsSelected = false;
            foreach (var subFilterModel in filterModel.FilterValues ?? [])
            {
                // Clearing a value clears everything below it (SubFilterModel.OnIsSelectedChanged).
                subFilterModel.IsSelected = false;
            }
        }

        UpdateResults();
    }

    /// <summary>
    /// Back to the Search tab with the selections as its route parameters.
    /// </summary>
    [RelayCommand]
    private void CloseModal()
    {
        // The parameters start from an empty dictionary, so the search text received on arrival is
        // not sent back; the Search tab keeps its own AppliedSearchQuery.
        _appNavigation.SwitchTabs(TabType.Search, FilterModels.ToRouteParameters(new Dictionary<string, object>()));
    }

    private void UpdateResults()
    {
        try
        {
            // IsAnyFilterSelected follows only from whether this list has entries. The count uses
            // the market and search text taken from the route.
            var filterDatas = FilterModels.ToList().ToDataList(Logger);
            IsAnyFilterSelected = filterDatas.Count > 0;
            BrandCount = _brandService.GetBrandsDirectoryPageItemCount(_marketId, _searchQuery, filterDatas);
        }
        catch (Exception e)
        {
            // On failure, IsAnyFilterSelected and BrandCount keep their previous values.
            _exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }
}

using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// The values of one filter (SelectedFilterName). SearchFilterViewModel passes its FilterModel as
/// InitialValue; the selections are made on that model, so the filter list sees them when this page
/// closes.
/// </summary>
public partial class FilterViewModel : BasePageModel, ITransientViewModel
{
    [ObservableProperty]
    private IList<SubFilterModel> subFilterModels = [];

    public FilterViewModel(ILogger<FilterViewModel> logger, IDataSourceManager dataSourceManager, IAlertService alertService)
        : base(logger, dataSourceManager, alertService)
    {
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        if (firstAppearing
            && AppStateManager.AppState?.NavigationRoute.RouteParameters.TryGetValue(QueryParameterNames.InitialValue, out var initialValue) == true
            && initialValue is FilterModel { FilterValues: { } filterValues })
        {
            SubFilterModels = filterValues;
        }
    }

    /// <summary>
    /// A top-level value; selecting it selects everything below it.
    /// </summary>
    [RelayCommand]
    private void FilterSelected(SubFilterModel subFilterModel) => Toggle(subFilterModel);

    /// <summary>
    /// A value below a top-level one; FilterModel updates the parent.
    /// </summary>
    [RelayCommand]
    private void SubFilterSelected(SubFilterModel subFilterModel) => Toggle(subFilterModel);

    private static void Toggle(SubFilterModel subFilterModel) => subFilterModel.IsSelected = subFilterModel.IsSelected != true;
}

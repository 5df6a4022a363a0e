/*
 * Declares the contract for holding brand cards, the active filters and search text, and for
 * producing the searched and filtered card list with its count. Implementations keep that state in
 * the properties, which SetBrands, SetFilters and ClearAllFilters change and FilterBrands reads.
 */
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Models;
using OblaDor.Maui.Infrastructure.Models;

namespace OblaDor.Maui.Interfaces;

public interface IFilteringService
{
    List<FilterModel> CurrentFilters { get; set; }
    CouchbaseLiteObservableCollection<BrandDataModel, Models.BrandCard> BrandCards { get; set; }
    int ResultsCount { get; set; }
    bool HasFilters { get; set; }
    bool HasSearchText { get; set; }
    string SearchText { get; set; }

    void SetFilters(FilterModel filter);
    void SetBrands(CouchbaseLiteObservableCollection<BrandDataModel, Models.BrandCard> brands);
    List<Models.BrandCard> FilterBrands();
    IEnumerable<Models.BrandCard> SearchBrands(string searchText, IEnumerable<Models.BrandCard> brands);
    void ClearAllFilters();
    int GetSelectedSubFilterCount(IEnumerable<SubFilterModel> filters);
    bool HasAnySubFilterValues(IEnumerable<SubFilterModel> filterValues);
}

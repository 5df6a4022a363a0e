/*
 * Builds the search filters offered for a market and caches them per market id. On a cache miss,
 * GetFilters calls ConstructFiltersForMarket, which reads the market's page item for its category
 * tree and floor plan, then the filter repository's dynamic records. It produces groups in a fixed
 * order: two boolean toggles, product categories, locations, then the dynamic groups.
 * TryAddFilterData turns one named item list into a group and drops it when no usable item
 * remains.
 */
using OblaDor.Maui.Application.Constants;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Models;
using System.Text.Json;

namespace OblaDor.Maui.Application.Services
{
    /// <inheritdoc />
    public class FilterService : IFilterService
    {
        private readonly IFilterRepository _filterRepository;
        private readonly IMarketRepository _marketRepository;

        // <marketId, filters>
        private Dictionary<int, IEnumerable<FilterData>> _cachedFiltersByMarketId;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="filterRepository">An assigned <see cref="IFilterRepository" />.</param>
        /// <param name="marketRepository">An assigned <see cref="IMarketRepository" />.</param>
        public FilterService(IFilterRepository filterRepository, IMarketRepository marketRepository)
        {
            _filterRepository = filterRepository;
            _marketRepository = marketRepository;
            // The cache lives as long as this service instance. This class only adds entries and
            // never removes or refreshes them, so changes to a market's data after its first build
            // are not reflected.
            _cachedFiltersByMarketId = [];
        }

        /// <inheritdoc />
        public IEnumerable<FilterData> GetFilters(int marketId)
        {
            // A repeat call for the same marketId returns the same sequence instance without
            // touching either repository. A build that throws does so before Add, so nothing is
            // cached and the next call tries again.
            if (!_cachedFiltersByMarketId.TryGetValue(marketId, out var filters))
            {
                filters = ConstructFiltersForMarket(marketId);
                _cachedFiltersByMarketId.Add(marketId, filters);
            }

            return filters;
        }

        private IEnumerable<FilterData> ConstructFiltersForMarket(int marketId)
        {
            var marketModels = _marketRepository.GetMarketPageItem(marketId);
            var marketModel = marketModels.FirstOrDefault();
            if (marketModel is null)
            {
                // Only the first page item is used; an empty result means the market id is
                // unknown, and the whole build fails.
                throw new InvalidDataException($"No market found with ID {marketId}.");
            }

            var filtersData = new List<FilterData>();

            // The two boolean toggles are added for every market, so even a market with no
            // categories, buildings or dynamic filters yields these two groups.
            var newToMarketFilter = new FilterData("New To Market", FilterType.SingleBoolean);
            filtersData.Add(newToMarketFilter);

            var showSpecialsFilter = new FilterData("Show Specials", FilterType.SingleBoolean);
            filtersData.Add(showSpecialsFilter);

            if (marketModel.Market?.categories is Category[] categories && categories.Length > 0)
            {
                // Categories are flattened into entries of up to three levels, and each entry
                // repeats its ancestors. A category "Home" with child "Decor" and grandchild
                // "Lamps" gives (Home, null, null), (Home, Decor, null), (Home, Decor, Lamps). A
                // level with an empty displayName is skipped along with everything beneath it, and
                // levels deeper than three are not read.
                var categoriesFilter = new FilterData("Product Categories", FilterType.LastTwo);
                foreach (var category in marketModel.Market.categories)
                {
                    if (!string.IsNullOrEmpty(category.displayName))
                    {
                        categoriesFilter.Values.Add(new(category.displayName, null, null));

                        if (category.categories is Category[] innerCategories)
                        {
                            foreach (var innerCategory in innerCategories)
                            {
                                if (!string.IsNullOrEmpty(innerCategory.displayName))
                                {
                                    categoriesFilter.Values.Add(new(category.displayName, innerCategory.displayName, null));

                                    if (innerCategory.categories is Category[] innerInnerCategories)
                                    {
                                        foreach (var innerInnerCategory in innerInnerCategories)
                                        {
                                            if (!string.IsNullOrEmpty(innerInnerCategory.displayName)) { categoriesFilter.Values.Add(new(category.displayName, innerCategory.displayName, innerInnerCategory.displayName)); }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // A tree whose names are all empty produces no group rather than an empty one.
                if (categoriesFilter.Values.Count > 0)
                {
                    filtersData.Add(categoriesFilter);
                }
            }

            if (marketModel.Market?.floorPlan?.buildings is Building[] buildings && buildings.Length > 0)
            {
                var buildingsFilter = new FilterData("Locations", FilterType.FirstTwo);
                foreach (var building in marketModel.Market.floorPlan.buildings)
                {
                    if (!string.IsNullOrEmpty(building.name) && building.floors is not null)
                    {
                        // Floors are sorted by floorNumber but labelled with their number string,
                        // so order and label come from different fields.
                        var orderedFloors = building.floors.OrderBy(f => f.floorNumber).ToArray();
                        // The flag adds the building's own entry once, just before its first
                        // floor, so a building with an empty floors array gets no entry at all.
                        // For example, building "A" with floors whose floorNumber is 2 and 1 and
                        // number "2" and "1" yields (A), (A, 1), (A, 2). The building entry is
                        // added even when every floor number is empty.
                        var first = true;
                        foreach (var floor in orderedFloors)
                        {
                            if (first)
                            {
                                buildingsFilter.Values.Add(new(building.name, null, null));
                                first = false;
                            }
                            if (!string.IsNullOrEmpty(floor.number))
                            {
                                buildingsFilter.Values.Add(new(building.name, floor.number, null));
                            }
                        }
                    }
                }

                if (buildingsFilter.Values.Count > 0)
                {
                    filtersData.Add(buildingsFilter);
                }
            }

            var dynamicFilterModels = _filterRepository.GetFilters(marketId);
            foreach (var dynamicFilterModel in dynamicFilterModels)
            {
                if (dynamicFilterModel.Filter is not null)
                {
                    // Each dynamic filter record can contribute up to four groups in this fixed
                    // order; several records each add their own groups, so same-named groups can
                    // repeat.
                    // Each group is named for the exhibitor field it filters, the name BrandRepository matches.
                    TryAddFilterData(FilterNames.Style, dynamicFilterModel.Filter.styles, ref filtersData);
                    TryAddFilterData(FilterNames.PricePoint, dynamicFilterModel.Filter.pricePoints, ref filtersData);
                    TryAddFilterData(FilterNames.ShowroomDetails, dynamicFilterModel.Filter.exhibitorBuyingPreferences, ref filtersData);
                    TryAddFilterData(FilterNames.ProductAttributes, dynamicFilterModel.Filter.specialProductServiceOfferings, ref filtersData);
                }
            }

            return filtersData;
        }

        private static void TryAddFilterData(string filterName, NamedItemCollection itemCollection, ref List<FilterData> filterCollection)
        {
            // The collection must have a non-empty displayName to be used, yet the group is named
            // by filterName, not by that displayName.
            if (itemCollection is not null && !string.IsNullOrEmpty(itemCollection.displayName))
            {
                if (itemCollection.items is string[] items && items.Length > 0)
                {
                    // Every dynamic group uses FirstTwo and stores each item in the first slot
                    // only. For example, items ["Modern", "", "Rustic"] give two values, (Modern)
                    // and (Rustic).
                    var filterData = new FilterData(filterName, FilterType.FirstTwo);

                    foreach (var item in itemCollection.items)
                    {
                        if (!string.IsNullOrEmpty(item)) { filterData.Values.Add(new(item, null, null)); }
                    }

                    // A group left with no non-empty items is dropped instead of being added
                    // empty.
                    if (filterData.Values.Count > 0)
                    {
                        filterCollection.Add(filterData);
                    }
                }
            }
        }
    }
}

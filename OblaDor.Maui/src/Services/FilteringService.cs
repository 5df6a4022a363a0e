/*
 * Keeps a brand card collection, a list of active filters and search state, and turns them into
 * the visible card list. SetBrands and SetFilters fill the shared state. FilterBrands then runs
 * the search and each active filter in turn over the cards, so separate filters narrow the result
 * while options chosen within one filter widen it. ResultsCount is written as a side effect of
 * FilterBrands, and ClearAllFilters relies on that to refresh it.
 */
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Models;
using OblaDor.Maui.Infrastructure.Models;
using OblaDor.Maui.Interfaces;
using DynamicData;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Services;

public class FilteringService : IFilteringService
{
    /// <summary>
    /// Used only to log when FilterBrands runs before any cards were set.
    /// </summary>
    private ILogger<FilteringService> logger;
    public FilteringService(ILogger<FilteringService> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Starts null. SetFilters creates it on first use and keeps at most one entry per FilterName.
    /// </summary>
    public List<FilterModel> CurrentFilters { get; set; }
    public CouchbaseLiteObservableCollection<BrandDataModel, Models.BrandCard> BrandCards { get; set; }
    /// <summary>
    /// Written by FilterBrands, and left unchanged when BrandCards is null.
    /// </summary>
    public int ResultsCount { get; set; }
    public bool HasFilters { get; set; }
    /// <summary>
    /// Set by callers. When true, FilterBrands narrows the cards by SearchText before any filter
    /// runs.
    /// </summary>
    public bool HasSearchText { get; set; }
    public string SearchText { get; set; }

    /// <summary>
    /// Replaces any filter with the same FilterName, then stores the new one only if something is
    /// selected, so sending a filter with everything cleared removes it. A selection counts at the
    /// top level or one level down.
    /// </summary>
    public void SetFilters(FilterModel filter)
    {
        if (CurrentFilters == null)
            CurrentFilters = new List<FilterModel>();

        var existingFilter = CurrentFilters.FirstOrDefault(f => f.FilterName == filter.FilterName);
        if (existingFilter != null)
            _ = CurrentFilters.Remove(existingFilter);

        var hasSelectedSubFilters = filter.FilterValues.Any(x => x.IsSelected == true) ||
                                   filter.FilterValues.Any(x => x.SubFilterValues != null && x.SubFilterValues.Any(sx => sx.IsSelected == true));

        if (hasSelectedSubFilters)
            CurrentFilters.Add(filter);

        HasFilters = CurrentFilters.Count > 0;
    }

    public void SetBrands(CouchbaseLiteObservableCollection<BrandDataModel, Models.BrandCard> brands)
    {
        BrandCards = brands;
    }

    /// <summary>
    /// Rebuilds the result on each call from BrandCards: search first, then every stored filter in
    /// list order, then de-duplication by BrandId.
    /// </summary>
    public List<Models.BrandCard> FilterBrands()
    {
        if (BrandCards == null)
        {
            this.logger.LogInformation("No brand cards found");
            return new List<Models.BrandCard>();
        }

        IEnumerable<Models.BrandCard> brands = this.BrandCards;
        if (brands == null || brands.Count() == 0)
        {
            this.ResultsCount = 0;
            return new List<Models.BrandCard>();
        }

        // Total before narrowing, overwritten below with the final count.
        this.ResultsCount = brands.Count();

        if (this.HasSearchText)
        {
            brands = this.SearchBrands(this.SearchText, brands);
        }

        if (CurrentFilters != null)
        {
            foreach (var filter in CurrentFilters)
            {
                // Each filter is applied to the previous output, so filters combine as AND. A
                // FilterName not listed here leaves the cards unchanged.
                brands = filter.FilterName switch
                {
                    "Style" => this.FilterStyles(brands, filter),
                    "Price Point" => this.FilterPricePoint(brands, filter),
                    "Showroom Details" => this.FilterShowroomDetails(brands, filter),
                    "Product Attribute" => this.FilterProductAttributes(brands, filter),
                    "Product Categories" => this.FilterCategories(brands, filter),
                    "Locations" => this.FilterLocations(brands, filter),
                    _ => brands
                };
            }
        }

        // Keeps the first card per BrandId; for example, cards with ids 7, 7 and 9 yield two
        // cards, and ResultsCount becomes 2.
        var distinctBrands = brands.GroupBy(b => b.BrandId).Select(g => g.First()).ToList();
        ResultsCount = distinctBrands.Count > 0 ? distinctBrands.Count : brands.Count();

        return distinctBrands;
    }

    /// <summary>
    /// Does a case-insensitive substring match on the trimmed query. A one-character query returns
    /// the cards unchanged, so " a " passes every card while "ac" keeps "Acme".
    /// </summary>
    public IEnumerable<Models.BrandCard> SearchBrands(string searchText, IEnumerable<Models.BrandCard> brands)
    {
        string query = searchText?.Trim().ToLower() ?? string.Empty;

        if (string.IsNullOrEmpty(query))
        {
            // With an empty query and active filters but the search flag off, the passed cards are
            // ignored and the whole pipeline is rerun. FilterBrands only calls back into this
            // method when HasSearchText is true, so this does not recurse.
            brands = HasFilters && !HasSearchText ? FilterBrands().ToList() : brands.ToList();
            return brands;
        }

        if (query.Length < 2)
        {
            return brands;
        }

        // A card with a null BrandName never matches.
        var results = brands.Where(bc => bc.BrandName?.ToLower().Contains(query) == true).ToList();

        return results;
    }

    /// <summary>
    /// Returns the union of cards whose styles contain the name of any selected top-level option,
    /// without looking at nested options. Price point, showroom details and product attributes use
    /// the same pattern on their own exhibitor lists.
    /// </summary>
    private IEnumerable<Models.BrandCard> FilterStyles(IEnumerable<Models.BrandCard> brands, FilterModel filter)
    {
        List<Models.BrandCard> matchingBrandCards = new();
        foreach (var subFilter in filter.FilterValues.Where(x => x.IsSelected.Value))
        {
            var bs = brands.Where(b => b.Exhibitor.styles != null && b.Exhibitor.styles.Contains(subFilter.SubFilterName));
            // Add with a sequence is the DynamicData list extension, which appends every matching
            // card.
            matchingBrandCards.Add(bs);
        }
        // Drops cards matched by more than one option, using BrandCard's own equality.
        // FilterBrands later de-duplicates again by BrandId.
        brands = matchingBrandCards.Distinct();
        return brands;
    }

    private IEnumerable<Models.BrandCard> FilterPricePoint(IEnumerable<Models.BrandCard> brands, FilterModel filter)
    {
        List<Models.BrandCard> matchingBrandCards = new();
        foreach (var subFilter in filter.FilterValues.Where(x => x.IsSelected.Value))
        {
            var bs = brands.Where(bc => bc.Exhibitor.pricePoints != null && bc.Exhibitor.pricePoints.Contains(subFilter.SubFilterName));
            matchingBrandCards.Add(bs);
        }
        brands = matchingBrandCards.Distinct();
        return brands;
    }

    private IEnumerable<Models.BrandCard> FilterShowroomDetails(IEnumerable<Models.BrandCard> brands, FilterModel filter)
    {
        List<Models.BrandCard> matchingBrandCards = new();
        foreach (var subFilter in filter.FilterValues.Where(x => x.IsSelected.Value))
        {
            var bs = brands.Where(bc => bc.Exhibitor.exhibitorBuyingPreferences != null && bc.Exhibitor.exhibitorBuyingPreferences.Contains(subFilter.SubFilterName));
            matchingBrandCards.Add(bs);
        }
        brands = matchingBrandCards.Distinct();
        return brands;
    }

    private IEnumerable<Models.BrandCard> FilterProductAttributes(IEnumerable<Models.BrandCard> brands, FilterModel filter)
    {
        List<Models.BrandCard> matchingBrandCards = new();
        foreach (var subFilter in filter.FilterValues.Where(x => x.IsSelected.Value))
        {
            var bs = brands.Where(bc => bc.Exhibitor.specialProductServiceOfferings != null && bc.Exhibitor.specialProductServiceOfferings.Contains(subFilter.SubFilterName));
            matchingBrandCards.Add(bs);
        }
        brands = matchingBrandCards.Distinct();
        return brands;
    }

    /// <summary>
    /// Matches option names against the exhibitor's categories and yields no cards when
    /// FilterValues is null or empty.
    /// </summary>
    private IEnumerable<Models.BrandCard> FilterCategories(IEnumerable<Models.BrandCard> brands, FilterModel filter)
    {
        List<Models.BrandCard> matchingBrandCards = new();
        if (filter.FilterValues != null && filter.FilterValues.Count > 0)
        {
            foreach (var subFilter in filter.FilterValues)
            {
                // An option with children contributes only its selected children. An option
                // without children is matched by its own name when selected.
                if (subFilter.SubFilterValues != null && subFilter.SubFilterValues.Count > 0)
                {
                    foreach (var subSubFilter in subFilter.SubFilterValues.Where(x => x.IsSelected.Value))
                    {
                        matchingBrandCards.Add(brands.Where(bc => bc.Exhibitor.categories != null && bc.Exhibitor.categories.Contains(subSubFilter.SubFilterName)).ToList());
                    }
                }
                else if (subFilter.IsSelected == true)
                {
                    matchingBrandCards.Add(brands.Where(bc => bc.Exhibitor.categories != null && bc.Exhibitor.categories.Contains(subFilter.SubFilterName)).ToList());
                }
            }
        }
        brands = matchingBrandCards.Distinct();
        return brands;
    }

    /// <summary>
    /// Follows the same parent and child rule as FilterCategories, but compares each option name
    /// with the floor of each of the exhibitor's showrooms. A card matches if any of its showrooms
    /// is on a selected floor.
    /// </summary>
    private IEnumerable<Models.BrandCard> FilterLocations(IEnumerable<Models.BrandCard> brands, FilterModel filter)
    {
        List<Models.BrandCard> matchingBrandCards = new();
        if (filter.FilterValues != null && filter.FilterValues.Count > 0)
        {
            foreach (var subFilter in filter.FilterValues)
            {
                if (subFilter.SubFilterValues != null && subFilter.SubFilterValues.Count > 0)
                {
                    foreach (var subSubFilter in subFilter.SubFilterValues.Where(x => x.IsSelected.Value))
                    {
                        matchingBrandCards.Add(brands.Where(bc => bc.Exhibitor.showrooms != null && bc.Exhibitor.showrooms.Select(sr => sr.floor).Contains(subSubFilter.SubFilterName)).ToList());
                    }
                }
                else if (subFilter.IsSelected == true)
                {
                    matchingBrandCards.Add(brands.Where(bc => bc.Exhibitor.showrooms != null && bc.Exhibitor.showrooms.Select(sr => sr.floor).Contains(subFilter.SubFilterName)).ToList());
                }
            }
        }
        brands = matchingBrandCards.Distinct();
        return brands;
    }

    /// <summary>
    /// Does nothing, and leaves HasFilters as it is, when no filter was ever set. Otherwise the
    /// result of FilterBrands is discarded; the call is made only to recompute ResultsCount with no
    /// filters applied.
    /// </summary>
    public void ClearAllFilters()
    {
        if (CurrentFilters == null)
            return;

        CurrentFilters.Clear();
        HasFilters = false;
        _ = FilterBrands();
    }

    /// <summary>
    /// Counts selected options at every depth below the given level, without counting the given
    /// options' own flags. For example, one option whose children are A (selected), B (selected)
    /// and C, none with children, gives 2 + 0 = 2.
    /// </summary>
    public int GetSelectedSubFilterCount(IEnumerable<SubFilterModel> filters)
    {
        return filters.Sum(f => (f.SubFilterValues?.Count(sf => sf.IsSelected.Value) ?? 0) +
                               (f.SubFilterValues != null ? GetSelectedSubFilterCount(f.SubFilterValues) : 0));
    }

    /// <summary>
    /// True when any option has at least one child, whether or not anything is selected.
    /// </summary>
    public bool HasAnySubFilterValues(IEnumerable<SubFilterModel> filterValues)
    {
        return filterValues.Any(f => f.SubFilterValues != null && f.SubFilterValues.Any());
    }
}

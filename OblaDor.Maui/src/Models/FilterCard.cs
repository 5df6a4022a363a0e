/*
 * Wraps the filter part of an IFilterDataModel as four named filter groups plus an optional market
 * id, and exposes the groups that are present as one sequence.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Models;

public class FilterCard
{
    public int? MarketId { get; set; }
    public NamedItemCollection StyleFilers { get; set; }
    public NamedItemCollection PricePointFilters { get; set; }
    public NamedItemCollection ProductAttributesFilters { get; set; }
    public NamedItemCollection ShowroomDetailsFilters { get; set; }

    /// <summary>
    /// Built anew on each read, in the fixed order style, price point, product attributes, showroom
    /// details, with null groups dropped; four null groups give an empty sequence.
    /// </summary>
    public IEnumerable<NamedItemCollection> FilterCollection => new[]
    {
        StyleFilers, PricePointFilters, ProductAttributesFilters, ShowroomDetailsFilters
    }.Where(x => x != null);

    public FilterCard(IFilterDataModel dataModel)
    {
        MarketId = dataModel.Filter.marketId;
        StyleFilers = dataModel.Filter.styles;
        PricePointFilters = dataModel.Filter.pricePoints;
        ProductAttributesFilters = dataModel.Filter.exhibitorBuyingPreferences;
        ShowroomDetailsFilters = dataModel.Filter.specialProductServiceOfferings;
    }
}

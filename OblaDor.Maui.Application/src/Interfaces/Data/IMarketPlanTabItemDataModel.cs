/*
 * Row returned by the market plan card, tab item and tab group queries, combining a
 * MarketPlanItem, an Exhibitor and a Visited flag.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IMarketPlanTabItemDataModel : IDataModelDeserializable
{
    MarketPlanItem MarketPlanItem { get; set; }
    Exhibitor Exhibitor { get; set; }
    bool Visited { get; set; }
}

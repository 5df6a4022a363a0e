/*
 * Deserializable row holding a MarketPlanItem and a Visited flag.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IMarketPlanItemDataModel : IDataModelDeserializable
{
    MarketPlanItem MarketPlanItem { get; set; }
    bool Visited { get; set; }
}

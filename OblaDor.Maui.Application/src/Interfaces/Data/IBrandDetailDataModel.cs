/*
 * Deserializable row holding a Brand and an Exhibitor, plus a MarketPlanItem that may be null.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IBrandDetailDataModel : IDataModelDeserializable
{
    Brand Brand { get; set; }
    Exhibitor Exhibitor { get; set; }
    MarketPlanItem? MarketPlanItem { get; set; }
}

/*
 * Turns one result row into a brand with its exhibitor and market plan item, asking the entity
 * deserializer for each of the three parts from the same row. Deserialize returns a new model and
 * leaves this instance untouched, so any instance can serve as the factory.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class BrandDetailDataModel : IBrandDetailDataModel
{
    public Brand? Brand { get; set; }
    public Exhibitor? Exhibitor { get; set; }
    public MarketPlanItem? MarketPlanItem { get; set; }

    public IDataModelDeserializable Deserialize(IEnumerable<object> results, IDataEntityDeserializer dataEntityDeserializer)
    {
        ArgumentNullException.ThrowIfNull(results, nameof(results));

        return new BrandDetailDataModel
        {
            Brand = dataEntityDeserializer.DeserializeDataEntity<BrandEntity>(results),
            Exhibitor = dataEntityDeserializer.DeserializeDataEntity<ExhibitorEntity>(results),
            MarketPlanItem = dataEntityDeserializer.DeserializeDataEntity<MarketPlanItemEntity>(results),
        };
    }
}

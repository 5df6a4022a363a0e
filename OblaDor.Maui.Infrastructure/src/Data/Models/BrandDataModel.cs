/*
 * Deserializes one query result row into a brand, its exhibitor and a market plan item, reading
 * all three from the same row.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Models
{
    public class BrandDataModel : IDataModelDeserializable
    {
        public Brand Brand { get; set; }
        public Exhibitor Exhibitor { get; set; }
        public MarketPlanItem MarketPlanItem { get; set; }

        public IDataModelDeserializable Deserialize(Result result, IDataEntityDeserializer dataEntityDeserializer)
        {
            // A null row throws before any of the three entities is read.
            ArgumentNullException.ThrowIfNull(result);

            return new BrandDataModel
            {
                Brand = dataEntityDeserializer.DeserializeDataEntity<BrandEntity>(result),
                Exhibitor = dataEntityDeserializer.DeserializeDataEntity<ExhibitorEntity>(result),
                MarketPlanItem = dataEntityDeserializer.DeserializeDataEntity<MarketPlanItemEntity>(result)
            };
        }
    }
}

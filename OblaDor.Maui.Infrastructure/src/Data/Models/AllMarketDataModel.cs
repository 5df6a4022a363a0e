/*
 * Turns one query result row into a market paired with the user's registration for it, letting the
 * entity deserializer pull each part out of the same row.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class AllMarketDataModel : IAllMarketDataModel
{
    public Market? Market { get; set; }
    public Registration? Registration { get; set; }

    public IDataModelDeserializable Deserialize(IEnumerable<object> results, IDataEntityDeserializer dataEntityDeserializer)
    {
        ArgumentNullException.ThrowIfNull(results, nameof(results));

        // A fresh model is returned, so this instance's own properties are never read.
        return new AllMarketDataModel
        {
            Market = dataEntityDeserializer.DeserializeDataEntity<MarketEntity>(results),
            Registration = dataEntityDeserializer.DeserializeDataEntity<RegistrationEntity>(results)
        };
    }
}

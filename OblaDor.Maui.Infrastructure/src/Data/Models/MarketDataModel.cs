/*
 * Holds one market taken from a query result. Deserialize creates a new model and lets the
 * deserializer read a MarketEntity from the results.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class MarketDataModel : IMarketDataModel
{
    public Market? Market { get; set; }

    public IDataModelDeserializable Deserialize(
        IEnumerable<object> results,
        IDataEntityDeserializer dataEntityDeserializer)
    {
        // Null results throw ArgumentNullException before anything is read.
        ArgumentNullException.ThrowIfNull(results);

        return new MarketDataModel
        {
            Market = dataEntityDeserializer.DeserializeDataEntity<MarketEntity>(results),
        };
    }
}

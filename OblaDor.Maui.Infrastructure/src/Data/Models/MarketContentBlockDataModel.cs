/*
 * Holds one market content block. Deserialize returns a fresh model whose block the supplied
 * deserializer reads from the given results as a MarketContentBlockEntity.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class MarketContentBlockDataModel : IMarketContentBlockDataModel
{
    public MarketContentBlock? MarketContentBlock { get; set; }

    public IDataModelDeserializable Deserialize(
        IEnumerable<object> results,
        IDataEntityDeserializer dataEntityDeserializer)
    {
        // A null result set throws ArgumentNullException, and nothing is deserialized in that
        // case.
        ArgumentNullException.ThrowIfNull(results);

        return new MarketContentBlockDataModel
        {
            MarketContentBlock = dataEntityDeserializer.DeserializeDataEntity<MarketContentBlockEntity>(results),
        };
    }
}

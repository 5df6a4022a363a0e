/*
 * Pairs a market plan item with a visited flag from one query result. Deserialize builds a new
 * instance from the given results.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class MarketPlanItemDataModel : IMarketPlanItemDataModel
{
    public MarketPlanItem? MarketPlanItem { get; set; }

    public bool Visited { get; set; }

    public IDataModelDeserializable Deserialize(
        IEnumerable<object> results,
        IDataEntityDeserializer dataEntityDeserializer)
    {
        ArgumentNullException.ThrowIfNull(results);

        // Visited comes from whether an ActivityEntity exists in the same results, not from a
        // field on the plan item.
        return new MarketPlanItemDataModel
        {
            MarketPlanItem = dataEntityDeserializer.DeserializeDataEntity<MarketPlanItemEntity>(results),
            Visited = dataEntityDeserializer.DeserializeDataEntityExists<ActivityEntity>(results),
        };
    }
}

/*
 * Combines a market plan item, its exhibitor and a visited flag from one query result. The
 * supplied deserializer reads each of them from the same results into a new instance.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class MarketPlanTabItemDataModel : IMarketPlanTabItemDataModel
{
    public MarketPlanItem? MarketPlanItem { get; set; }

    public Exhibitor? Exhibitor { get; set; }

    public bool Visited { get; set; }

    public IDataModelDeserializable Deserialize(
        IEnumerable<object> results,
        IDataEntityDeserializer dataEntityDeserializer)
    {
        ArgumentNullException.ThrowIfNull(results);

        // Visited is the deserializer's existence check for an ActivityEntity in the results,
        // rather than a stored field.
        return new MarketPlanTabItemDataModel
        {
            MarketPlanItem = dataEntityDeserializer.DeserializeDataEntity<MarketPlanItemEntity>(results),
            Exhibitor = dataEntityDeserializer.DeserializeDataEntity<ExhibitorEntity>(results),
            Visited = dataEntityDeserializer.DeserializeDataEntityExists<ActivityEntity>(results),
        };
    }
}

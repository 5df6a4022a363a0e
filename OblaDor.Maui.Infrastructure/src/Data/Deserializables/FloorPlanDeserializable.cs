/*
 * Reads a floor plan whose buildings list is parsed with BuildingDeserializable, which in turn
 * parses each building's floors. One call therefore yields the plan, its buildings and their
 * floors.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    /// <summary>
    /// A null row gives null.
    /// </summary>
    public class FloorPlanDeserializable : FloorPlan, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            var result =
                row != null
                    ? new FloorPlanDeserializable
                    {
                        buildings = row.ParseObjectArray(nameof(FloorPlan.buildings), new BuildingDeserializable())
                    }
                    : null;

            return result;
        }
    }
}

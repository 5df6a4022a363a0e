/*
 * Builds a BuildingDeserializable from one stored row, with its floors list parsed through
 * FloorDeserializable, so a single call returns a building and its floors; a null row gives null.
 */
using System.Collections.Generic;
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class BuildingDeserializable : Building, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // The floors key is a literal string, so it will not follow a rename of the floors
            // property the way the nameof keys do.
            var result =
                row != null
                    ? new BuildingDeserializable
                    {
                        floors = row.ParseObjectArray("floors", new FloorDeserializable()),
                        meridianLocationId = row.GetDataEntityString(nameof(Building.meridianLocationId)),
                        name = row.GetDataEntityString(nameof(Building.name))
                    }
                    : null;

            return result;
        }
    }
}

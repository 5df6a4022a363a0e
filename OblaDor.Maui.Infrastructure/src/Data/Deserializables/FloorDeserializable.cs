/*
 * Builds a FloorDeserializable from a stored row, reading colours, location id, name and number as
 * strings and floorNumber as an int. BuildingDeserializable hands an instance of it to
 * ParseObjectArray for a building's floors.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class FloorDeserializable : Floor, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // number and floorNumber come from two separate keys, one read as a string and one as
            // an int. Neither is derived from the other here.
            var result =
                row != null
                    ? new FloorDeserializable
                    {
                        bgColor = row.GetDataEntityString(nameof(Floor.bgColor)),
                        fontColor = row.GetDataEntityString(nameof(Floor.fontColor)),
                        meridianLocationId = row.GetDataEntityString(nameof(Floor.meridianLocationId)),
                        name = row.GetDataEntityString(nameof(Floor.name)),
                        number = row.GetDataEntityString(nameof(Floor.number)),

                        floorNumber = row.GetDataEntityInt(nameof(Floor.floorNumber))
                    }
                    : null;

            return result;
        }
    }
}

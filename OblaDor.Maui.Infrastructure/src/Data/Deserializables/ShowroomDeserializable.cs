/*
 * Copies a row's buildingId, floor, floorMapId and roomId into a new ShowroomDeserializable. A
 * null row yields null, and the instance Deserialize is called on is left unchanged.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables;

public class ShowroomDeserializable : Showroom, IDataDeserializable
{
    public IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row) => row switch
    {
        not null => new ShowroomDeserializable()
        {
            buildingId = row.GetDataEntityString("buildingId"),
            floor = row.GetDataEntityString("floor"),
            floorMapId = row.GetDataEntityString("floorMapId"),
            roomId = row.GetDataEntityString("roomId"),
        },
        _ => null
    };
}

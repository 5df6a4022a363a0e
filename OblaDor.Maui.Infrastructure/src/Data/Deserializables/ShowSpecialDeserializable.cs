/*
 * Copies a row's lineName and description into a new ShowSpecialDeserializable. A null row yields
 * null, and the instance Deserialize is called on is left unchanged.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables;

public class ShowSpecialDeserializable : ShowSpecial, IDataDeserializable
{
    public IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row) => row switch
    {
        not null => new ShowSpecialDeserializable()
        {
            lineName = row.GetDataEntityString("lineName"),
            description = row.GetDataEntityString("description"),
        },
        _ => null
    };
}

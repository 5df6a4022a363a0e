/*
 * Reads a display name and a list of item strings from a stored row into a
 * NamedItemCollectionDeserializable. A null row gives null.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class NamedItemCollectionDeserializable : NamedItemCollection, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // items uses ParseStringArray, so it holds plain strings rather than nested objects.
            var result =
                row != null
                    ? new NamedItemCollectionDeserializable
                    {
                        displayName = row.GetDataEntityString(nameof(NamedItemCollection.displayName)),
                        items = row.ParseStringArray(nameof(NamedItemCollection.items))
                    }
                    : null;

            return result;
        }
    }
}

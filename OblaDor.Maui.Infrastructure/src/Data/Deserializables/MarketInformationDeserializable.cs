/*
 * Reads one market information entry from a stored row: its sort order as an int, and its text and
 * link as strings. A null row gives null.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class MarketInformationDeserializable : MarketInformation, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // sortOrder is the only int field and is read with GetDataEntityInt. text and textUrl
            // are strings keyed by their property names.
            var result =
                row != null
                    ? new MarketInformationDeserializable
                    {
                        sortOrder = row.GetDataEntityInt(nameof(MarketInformation.sortOrder)),
                        text = row.GetDataEntityString(nameof(MarketInformation.text)),
                        textUrl = row.GetDataEntityString(nameof(MarketInformation.textUrl))
                    }
                    : null;

            return result;
        }
    }
}

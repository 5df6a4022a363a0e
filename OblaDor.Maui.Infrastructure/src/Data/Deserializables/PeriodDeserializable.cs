/*
 * Reads a date range, fromDate and toDate, from a stored row into a PeriodDeserializable.
 * ConcurrentMarketDeserializable uses it for its nested period object.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class PeriodDeserializable : Period, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // Both dates go through GetDataEntityDateTimeOffsetWorkaround, the same getter Note
            // and Schedule use. A null row gives null.
            var result =
                row != null
                    ? new PeriodDeserializable
                    {
                        fromDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(Period.fromDate)),
                        toDate = row.GetDataEntityDateTimeOffsetWorkaround(nameof(Period.toDate))
                    }
                    : null;

            return result;
        }
    }
}

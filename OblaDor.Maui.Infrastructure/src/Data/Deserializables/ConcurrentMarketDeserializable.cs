/*
 * Reads a market row in which categories is a string list and period is a nested object handed to
 * PeriodDeserializable. The remaining fields are read as strings, and a null row gives null.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class ConcurrentMarketDeserializable : ConcurrentMarket, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // The (Period) cast holds for an object built by PeriodDeserializable, because that
            // class derives from Period. A null reference also passes the cast without error.
            var result =
                row != null
                    ? new ConcurrentMarketDeserializable
                    {
                        categories = row.ParseStringArray(nameof(ConcurrentMarket.categories)),
                        name = row.GetDataEntityString(nameof(ConcurrentMarket.name)),
                        period = (Period)row.ParseObject(nameof(ConcurrentMarket.period), new PeriodDeserializable()),
                        season = row.GetDataEntityString(nameof(ConcurrentMarket.season))
                    }
                    : null;

            return result;
        }
    }
}

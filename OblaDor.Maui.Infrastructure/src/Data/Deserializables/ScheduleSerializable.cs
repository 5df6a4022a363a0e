/*
 * Moves a schedule entry between a stored row and a ScheduleSerializable. Deserialize reads
 * createdOn and dateTime, and Serialize writes them back under the same keys, so the two methods
 * form a round trip.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class ScheduleSerializable : Schedule, global::Extensions.CouchbaseLite.Models.IDataSerializable, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // A null row gives null, and both times go through
            // GetDataEntityDateTimeOffsetWorkaround.
            var result =
                row != null
                    ? new ScheduleSerializable
                    {
                        createdOn = row.GetDataEntityDateTimeOffsetWorkaround(nameof(Schedule.createdOn)),
                        dateTime = row.GetDataEntityDateTimeOffsetWorkaround(nameof(Schedule.dateTime))
                    }
                    : null;

            return result;
        }

        /// <summary>
        /// Writes createdOn and dateTime under the same keys Deserialize reads, putting the values
        /// into the dictionary without conversion.
        /// </summary>
        public IDictionary<string, object> Serialize()
        {
            var result =
                new Dictionary<string, object>
                {
                    [nameof(Schedule.createdOn)] = createdOn,
                    [nameof(Schedule.dateTime)] = dateTime,
                };

            return result;
        }
    }
}

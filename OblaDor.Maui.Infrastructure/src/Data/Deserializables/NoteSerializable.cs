/*
 * Converts a note between a stored row and a NoteSerializable in both directions. Deserialize
 * reads id, value and modifiedOn, and Serialize writes the same three keys, so a serialized note
 * can be read back by Deserialize. A null row gives null.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class NoteSerializable : Note, global::Extensions.CouchbaseLite.Models.IDataSerializable, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            var result =
                row != null
                    ? new NoteSerializable
                    {
                        id = row.GetDataEntityString(nameof(Note.id)),
                        value = row.GetDataEntityString(nameof(Note.value)),
                        modifiedOn = row.GetDataEntityDateTimeOffsetWorkaround(nameof(Note.modifiedOn))
                    }
                    : null;

            return result;
        }

        /// <summary>
        /// Keys mirror those Deserialize reads. modifiedOn goes into the dictionary as it is, while
        /// Deserialize reads it back through GetDataEntityDateTimeOffsetWorkaround.
        /// </summary>
        public IDictionary<string, object> Serialize()
        {
            var result =
                new Dictionary<string, object>
                {
                    [nameof(Note.id)] = id,
                    [nameof(Note.value)] = value,
                    [nameof(Note.modifiedOn)] = modifiedOn,
                };

            return result;
        }
    }
}

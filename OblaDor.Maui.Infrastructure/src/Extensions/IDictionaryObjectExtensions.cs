/*
 * Reads nested values (string lists, single objects and object lists) out of a stored row, and
 * turns a list of objects back into dictionaries for storage. Each reader first looks up the key
 * with GetDataEntityValue and treats null as absent. It then checks the value's runtime shape and
 * throws with the key name when the shape is wrong. Object readers hand each dictionary-like value
 * to the supplied instance's Deserialize and require that the result has the requested type.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Extensions;

/// <summary>
/// Parsing of nested values in a stored row; the getters themselves come from Extensions.CouchbaseLite.
/// </summary>
public static class RowParseExtensions
{
    /// <summary>
    /// Returns null when the value is null. Null elements are dropped, and any remaining element
    /// that is not a string makes the cast throw InvalidCastException.
    /// </summary>
    public static string[]? ParseStringArray(this IEnumerable<KeyValuePair<string, object?>> row, string key)
    {
        ArgumentNullException.ThrowIfNull(row);

        var arrayObject = row.GetDataEntityValue(key);

        if (arrayObject == null)
            return null;

        // A present value must be an ArrayObject. A lone string or a dictionary fails here rather
        // than being wrapped into an array.
        if (arrayObject is not ArrayObject result)
            throw new Exception($"The {arrayObject.GetType().FullName} type was unexpected for the {key} node.");
        
        return result.ToList().Where(obj => obj != null).Select((obj, num) => (string)obj!).ToArray();
    }

    /// <summary>
    /// The passed instance only supplies Deserialize. A differently typed object coming back from
    /// it is an error, not null.
    /// </summary>
    public static TDataEntityDeserializable? ParseObject<TDataEntityDeserializable>(this IEnumerable<KeyValuePair<string, object?>> row, string key,
        TDataEntityDeserializable dataEntityDeserializable) where TDataEntityDeserializable : class, IDataDeserializable
    {
        ArgumentNullException.ThrowIfNull(row);
        
        var dataEntityValue = row.GetDataEntityValue(key);

        if (dataEntityValue == null)
            return null;

        if (dataEntityValue is not IEnumerable<KeyValuePair<string, object?>> result)
            throw new Exception($"The {dataEntityValue.GetType().FullName} type was unexpected for the {key} node.");
        
        var result1 = dataEntityDeserializable.Deserialize(result);

        if (result1 is not TDataEntityDeserializable t1)
            throw new Exception($"The {result1.GetType().FullName} type was unexpected for the {key} node.");

        return t1;
    }

    /// <summary>
    /// Unlike the single-object reader, a null value gives an empty array, never null.
    /// </summary>
    public static TDataEntityDeserializable[] ParseObjectArray<TDataEntityDeserializable>(this IEnumerable<KeyValuePair<string, object?>> row, string key,
        TDataEntityDeserializable dataEntityDeserializable) where TDataEntityDeserializable : class, IDataDeserializable
    {
        ArgumentNullException.ThrowIfNull(row);

        var list = new List<TDataEntityDeserializable>();
        var dataEntityValue = row.GetDataEntityValue(key);
        
        if (dataEntityValue != null)
        {
            if (dataEntityValue is not ArrayObject arrayObjects)
                throw new Exception($"The {dataEntityValue.GetType().FullName} type was unexpected for the {key} node.");

            foreach(var arrayObject in arrayObjects)
            {
                // Null entries are skipped, so the result can be shorter than the stored array.
                if (arrayObject == null)
                    continue;
                
                if (arrayObject is not IEnumerable<KeyValuePair<string, object?>> result)
                    throw new Exception($"The {arrayObject.GetType().FullName} type was unexpected for the {key} node.");

                var result1 = dataEntityDeserializable.Deserialize(result);

                if (result1 is not TDataEntityDeserializable t1)
                    throw new Exception($"The {result1.GetType().FullName} type was unexpected for the {key} node.");
            
                list.Add(t1);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Serializes each item, for storing a list of nested objects.
    /// </summary>
    public static IDictionary<string, object>[] SerializeObjectArray<TDataSerializable>(this IEnumerable<TDataSerializable> items)
        where TDataSerializable : IDataSerializable
    {
        // Inverse of ParseObjectArray: each item's Serialize output becomes one array entry, in
        // the same order.
        return items.Select(item => item.Serialize()).ToArray();
    }
}

using Couchbase.Lite;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Extensions;

public static class IDictionaryObjectExtensions
{
    public static string[]? ParseStringArray(this IEnumerable<KeyValuePair<string, object?>> row, string key)
    {
        ArgumentNullException.ThrowIfNull(row);

        var arrayObject = row.GetDataEntityValue(key);

        if (arrayObject == null)
            return null;

        // A present value that is not an ArrayObject is a schema mismatch and throws rather than
        // returning null.
        if (arrayObject is not ArrayObject result)
            throw new Exception($"The {arrayObject.GetType().FullName} type was unexpected for the {key} node.");
        
        // Null entries are dropped before the cast, so the result can be shorter than the stored
        // array; a non-string entry throws InvalidCastException.
        return result.ToList().Where(obj => obj != null).Select((obj, num) => (string)obj!).ToArray();
    }

    /// <summary>
    /// The passed instance acts only as a deserializer; the returned object comes from Deserialize,
    /// which must yield TDataEntityDeserializable.
    /// </summary>
    public static TDataEntityDeserializable? ParseObject<TDataEntityDeserializable>(this IEnumerable<KeyValuePair<string, object?>> row, string key,
        TDataEntityDeserializable dataEntityDeserializable) where TDataEntityDeserializable : class, IDataDeserializable
    {
        ArgumentNullException.ThrowIfNull(row);
        
        var dataEntityValue = row.GetDataEntityValue(key);

        // A missing or null field yields null, not an exception.
        if (dataEntityValue == null)
            return null;

        if (dataEntityValue is not IEnumerable<KeyValuePair<string, object?>> result)
            throw new Exception($"The {dataEntityValue.GetType().FullName} type was unexpected for the {key} node.");
        
        var result1 = dataEntityDeserializable.Deserialize(result);

        // Deserialize may return another IDataDeserializable, so the type is checked before
        // returning.
        if (result1 is not TDataEntityDeserializable t1)
            throw new Exception($"The {result1.GetType().FullName} type was unexpected for the {key} node.");

        return t1;
    }

    /// <summary>
    /// Never returns null: a missing field gives an empty array. Null elements are skipped, so {a,
    /// null, b} yields two items.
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
                if (arrayObject == null)
                    continue;
                
                // Each element must be a nested dictionary; anything else aborts the whole parse.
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
    /// Returns null when the key holds no blob; the whole content is loaded into memory.
    /// </summary>
    public static byte[]? GetDataEntityBlob(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        // Row must be a Couchbase Lite dictionary; any other enumerable throws ArgumentException.
        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

         return dictionaryObject.GetBlob(key)?.Content;
    }

    /// <summary>
    /// Typed getters below rely on Couchbase Lite defaults, so a missing key gives false, 0 or null
    /// instead of throwing.
    /// </summary>
    public static bool GetDataEntityBoolean(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return dictionaryObject.GetBoolean(key);
    }

    public static DateTimeOffset GetDataEntityDate(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return dictionaryObject.GetDate(key);
    }

    public static double GetDataEntityDouble(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return dictionaryObject.GetDouble(key);
    }

    /// <summary>
    /// GetFloat is widened to double on return.
    /// </summary>
    public static double GetDataEntityFloat(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return dictionaryObject.GetFloat(key);
    }

    public static int GetDataEntityInt(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return dictionaryObject.GetInt(key);
    }

    public static long GetDataEntityLong(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return dictionaryObject.GetLong(key);
    }

    public static string? GetDataEntityString(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return dictionaryObject.GetString(key);
    }

    /// <summary>
    /// Raw accessor used by the Parse methods; the caller inspects the returned type.
    /// </summary>
    public static object? GetDataEntityValue(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetValue(key);
    }

    /// <summary>
    /// A stored 0 means no expiration and maps to null; other values are Unix milliseconds, e.g.
    /// 1000 gives one second after the epoch.
    /// </summary>
    public static DateTimeOffset? GetMetaExpiration(this Result result, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var longResult = result.GetLong(key);

        if (longResult == 0)
            return null;

        return DateTimeOffset.FromUnixTimeMilliseconds(longResult);
    }
}

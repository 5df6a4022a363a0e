/*
 * Reads typed values out of Couchbase Lite dictionary data and query results through extension
 * methods. Each data-entity getter rejects a null or empty key, passes the pairs through
 * EnsureType to get an IDictionaryObject, and returns that object's typed getter result for the
 * key. GetMetaExpiration works on a query Result instead and turns a millisecond Unix timestamp
 * into a DateTimeOffset.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;

namespace Extensions.CouchbaseLite.Extensions;

public static class IDictionaryObjectExtensions
{
    public static byte[]? GetDataEntityBlob(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        // The key check throws ArgumentNullException for null and ArgumentException for an empty
        // string, before the pairs are touched; every getter below repeats it.
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        // The IDictionaryObject.GetBlob() function returns a Blob type that exposes
        // a .Content property, meaning that we don't have to use streams (a good thing!)
        return keyValuePairsDictionaryObject.GetBlob(key)?.Content;
    }

    public static bool GetDataEntityBoolean(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return keyValuePairsDictionaryObject.GetBoolean(key);
    }

    public static DateTimeOffset GetDataEntityDate(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return keyValuePairsDictionaryObject.GetDate(key);
    }

    public static double GetDataEntityDouble(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return keyValuePairsDictionaryObject.GetDouble(key);
    }

    /// <summary>
    /// GetFloat yields a float, which is widened implicitly to the double return type, so callers
    /// get float precision held in a double.
    /// </summary>
    public static double GetDataEntityFloat(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return keyValuePairsDictionaryObject.GetFloat(key);
    }

    public static int GetDataEntityInt(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return keyValuePairsDictionaryObject.GetInt(key);
    }

    public static long GetDataEntityLong(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return keyValuePairsDictionaryObject.GetLong(key);
    }

    public static string? GetDataEntityString(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return keyValuePairsDictionaryObject.GetString(key);
    }

    /// <summary>
    /// Returns the stored value untyped, leaving any conversion to the caller.
    /// </summary>
    public static object? GetDataEntityValue(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var keyValuePairsDictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();

        return keyValuePairsDictionaryObject.GetValue(key);
    }

    /// <summary>
    /// Reads the key as a count of milliseconds since the Unix epoch and maps 0 to null, so a
    /// stored zero means no expiration.
    /// </summary>
    public static DateTimeOffset? GetMetaExpiration(this Result result, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var metaExpirationMs = result.GetLong(key);

        // Zero is the only sentinel; a negative count still converts, to an instant before the
        // epoch.
        if (metaExpirationMs == 0)
        {
            return null;
        }

        // Example: 1500 becomes an instant 1.5 seconds after the Unix epoch with zero offset. A
        // count outside DateTimeOffset's range makes FromUnixTimeMilliseconds throw
        // ArgumentOutOfRangeException.
        return DateTimeOffset.FromUnixTimeMilliseconds(metaExpirationMs);
    }
}

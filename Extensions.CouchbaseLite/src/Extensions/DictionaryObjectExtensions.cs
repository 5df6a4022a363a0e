/*
 * Typed read helpers over key-value pairs. Each getter rejects a null or empty key, passes the
 * pairs through EnsureType to get a Couchbase Lite IDictionaryObject, and returns that object's
 * typed value for the key. The result is whatever the matching Couchbase Lite getter returns,
 * including its default when the key is absent. GetMetaExpiration is separate: it reads a Query
 * Result and turns a millisecond count into a nullable timestamp.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;

namespace Extensions.CouchbaseLite.Extensions;

public static class DictionaryObjectExtensions
{
    /// <summary>
    /// Returns only the blob's content bytes, or null when there is no blob for the key.
    /// </summary>
    public static byte[]? GetDataEntityBlob(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetBlob(key)?.Content;
    }

    public static bool GetDataEntityBoolean(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetBoolean(key);
    }

    public static DateTimeOffset GetDataEntityDate(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetDate(key);
    }

    public static double GetDataEntityDouble(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetDouble(key);
    }

    /// <summary>
    /// The float from GetFloat is widened to double on return.
    /// </summary>
    public static double GetDataEntityFloat(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetFloat(key);
    }

    public static int GetDataEntityInt(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetInt(key);
    }

    public static long GetDataEntityLong(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetLong(key);
    }

    public static string? GetDataEntityString(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return keyValuePairs.EnsureType<IDictionaryObject>().GetString(key);
    }

    public static object? GetDataEntityValue(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        // The untyped value, useful when the stored type varies between documents.
        return (object?)keyValuePairs.EnsureType<IDictionaryObject>().GetValue(key);
    }

    /// <summary>
    /// Zero is read as "no expiration" and gives null. Any other value counts as milliseconds since
    /// the Unix epoch; for example, 1500 gives one and a half seconds after the epoch, with offset
    /// zero.
    /// </summary>
    public static DateTimeOffset? GetMetaExpiration(this Result result, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var expiration = result.GetLong(key);

        return expiration != 0
            ? DateTimeOffset.FromUnixTimeMilliseconds(expiration)
            : null;
    }
}

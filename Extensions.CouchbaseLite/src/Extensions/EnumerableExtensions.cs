/*
 * Sequence helpers: typing results as a CouchbaseLiteCollection, rejecting empty arguments, and
 * rendering items for debug output. The file also reads dates leniently from key-value pairs; the
 * audit-field reader uses this.
 */
using System.Runtime.CompilerServices;
using Extensions.CouchbaseLite.Collections;
using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Extensions;

public static class EnumerableExtensions
{
    /// <summary>
    /// Null results throw ArgumentNullException before the sequence reaches EnsureType.
    /// </summary>
    public static CouchbaseLiteCollection<TDataModelDeserializable> AsCouchbaseLiteCollection<TDataModelDeserializable>(this IEnumerable<TDataModelDeserializable> results)
        where TDataModelDeserializable : class, IDataModelDeserializable
    {
        ArgumentNullException.ThrowIfNull(results);
        return results.EnsureType<CouchbaseLiteCollection<TDataModelDeserializable>>();
    }

    /// <summary>
    /// CallerArgumentExpression fills paramName with the caller's argument text, so the exception
    /// names the real argument. Any() reads at most one element, so a lazy sequence is started.
    /// </summary>
    public static void ThrowIfEmpty<T>(this IEnumerable<T> argument, [CallerArgumentExpression(nameof(argument))] string? paramName = null)
    {
        if (!argument.Any())
        {
            throw new ArgumentException("The collection is empty.", paramName);
        }
    }

    /// <summary>
    /// A null sequence gives an empty string, not "[]". Items are joined with commas and no spaces,
    /// for example [1,2,3].
    /// </summary>
    public static string ToDebugString<T>(this IEnumerable<T>? items, Func<T, string>? serializer = null)
    {
        if (items is null)
        {
            return string.Empty;
        }

        return $"[{string.Join(",", items.Select(t => Serialize(t, serializer)))}]";
    }

    /// <summary>
    /// Without a serializer the item goes through string interpolation, so a null item gives an
    /// empty string.
    /// </summary>
    private static string Serialize<T>(T t, Func<T, string>? serializer = null)
    {
        if (serializer is null)
        {
            return $"{t}";
        }

        return serializer.Invoke(t);
    }

    public static DateTimeOffset? GetDataEntityDateTimeOffsetWorkaround(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return MyDateTimeOffsetParsingWorkaround(keyValuePairs.EnsureType<Couchbase.Lite.IDictionaryObject>().GetValue(key));
    }

    /// <summary>
    /// Null is the only input that gives null. DateTime is converted with ToUniversalTime, which
    /// treats Unspecified kind as local, and gets offset zero. An unparsable string or any other
    /// type gives DateTimeOffset.MinValue.
    /// </summary>
    private static DateTimeOffset? MyDateTimeOffsetParsingWorkaround(object? value)
        => value switch
        {
            null => null,
            DateTimeOffset dateTimeOffset => dateTimeOffset,
            DateTime dateTime => new DateTimeOffset(dateTime.ToUniversalTime()),
            string text => DateTimeOffset.TryParse(text, out var resultDateTimeOffset) ? resultDateTimeOffset : DateTimeOffset.MinValue,
            _ => DateTimeOffset.MinValue,
        };
}

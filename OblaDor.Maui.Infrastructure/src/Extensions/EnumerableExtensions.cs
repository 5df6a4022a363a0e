/*
 * Narrows Couchbase Lite query results and documents, which arrive typed as plain enumerables,
 * back to their concrete Couchbase Lite types via EnsureType. It also reads a date field that may
 * be stored in several shapes and returns it as a nullable DateTimeOffset.
 */
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Infrastructure.Data.Collections;
using Couchbase.Lite;
using Couchbase.Lite.Query;

namespace OblaDor.Maui.Infrastructure.Extensions;

public static class EnumerableExtensions
{
    public static CbLiteCollection<TDataModelDeserializable> AsCbLiteCollection<TDataModelDeserializable>(this IEnumerable<TDataModelDeserializable> results)
        where TDataModelDeserializable : class, IDataModelDeserializable
    {
        ArgumentNullException.ThrowIfNull(results);

        return results.EnsureType<CbLiteCollection<TDataModelDeserializable>>();
    }

    public static Result AsCbLiteResult(this IEnumerable<object> results)
    {
        return results.EnsureType<Result>();
    }

    public static DateTimeOffset? GetDataEntityDateTimeOffsetWorkaround(
        this IEnumerable<System.Collections.Generic.KeyValuePair<string, object>> keyValuePairs,
        string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        var dictionaryObject = keyValuePairs.EnsureType<IDictionaryObject>();
        var value = dictionaryObject.GetValue(key);
        return MyDateTimeOffsetParsingWorkaround(value);
    }

    /// <summary>
    /// Maps the raw value by its runtime type: null stays null, a DateTimeOffset passes through,
    /// and a string is parsed when possible.
    /// </summary>
    private static DateTimeOffset? MyDateTimeOffsetParsingWorkaround(object? value)
    {
        // https://github.com/couchbase/couchbase-lite-net/issues/1534#issuecomment-2557284791
        switch (value)
        {
            case null: return null;
            case DateTimeOffset dto: return dto;
            // A local or unspecified DateTime is shifted to UTC first, so the result always
            // carries a zero offset.
            case DateTime dt: return new DateTimeOffset(dt.ToUniversalTime());
            case string str when DateTimeOffset.TryParse(str, out var parsed): return parsed;
            case string:
            default: break;
        }

        // Unparseable strings and any other type give MinValue rather than null, so a present but
        // unreadable value stays distinguishable from a missing one.
        return DateTimeOffset.MinValue;
    }
}

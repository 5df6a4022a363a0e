/*
 * Wraps query result sequences as live, grouped or subscribable collections, and reads date values
 * from stored rows. The adapters built on AsCbLiteCollection, AsCbLiteResult and the date reader
 * use EnsureType, so they throw ArgumentException unless the sequence already has the required
 * runtime type. The grouped collection is layered over a live collection built the same way, so
 * parsing and error reporting happen in that inner collection.
 */
using OblaDor.Maui.Application.Events;
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Infrastructure.Data.Collections;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Collections;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Extensions;

public static class IEnumerableExtensions
{
    /// <summary>
    /// itemToAppend is passed through unchanged and defaults to null. The parser receives each
    /// result together with an int.
    /// </summary>
    public static CouchbaseLiteObservableCollection<TDataSerializable, TModel> AsLiveCollection<TDataSerializable, TModel>(
        this IEnumerable<TDataSerializable> results, 
        ILogger logger,
        Func<TDataSerializable, int, TModel> parser,
        EventHandler<Exception> errorHandler, 
        TModel? itemToAppend = null) 
        where TDataSerializable : class, IDataModelDeserializable where TModel : class
    {
        ArgumentNullException.ThrowIfNull(results);

        var c = results.AsCouchbaseLiteCollection();
        return new CouchbaseLiteObservableCollection<TDataSerializable, TModel>(logger, c, parser, errorHandler, itemToAppend);
    }

    public static IDisposable SubscribeToResultsChanges<TDataSerializable>(this IEnumerable<TDataSerializable> results, EventHandler<IEnumerable<TDataSerializable>> handler, EventHandler<Exception> errorHandler)
        where TDataSerializable : class, IDataModelDeserializable
    {
        // This subscription goes through the library's AsCouchbaseLiteCollection and reports the
        // whole result set. The next method goes through this project's CbLiteCollection and
        // reports QueryResultChangedEventArgs instead.
        return results.AsCouchbaseLiteCollection().SubscribeForNotifications(handler, errorHandler);
    }

    public static IDisposable SubscribeToQueryResultsChanges<TDataSerializable>(this IEnumerable<TDataSerializable> results, EventHandler<QueryResultChangedEventArgs<TDataSerializable>> handler, EventHandler<Exception> errorHandler)
        where TDataSerializable : class, Application.Interfaces.Data.IDataModelDeserializable
    {
        return results.AsCbLiteCollection().SubscribeForNotifications(handler, errorHandler);
    }

    /// <summary>
    /// Items are joined with commas and no spaces, using each item's ToString. For 1, 2, 3 the
    /// result is "[1,2,3]", and a null item contributes an empty string.
    /// </summary>
    public static string ToDebugString<T>(this IEnumerable<T> items)
    {
        return @"[" + string.Join<T>(',', items) + "]";
    }

    public static CouchbaseLiteObservableGroupCollection<TDataSerializable, TModel, TGroupedList> AsLiveGroupCollection<TDataSerializable, TModel, TGroupedList>(
        this IEnumerable<TDataSerializable> results, 
        ILogger logger,
        Func<TDataSerializable, int, TModel> parser, 
        Func<TModel, TGroupedList> getGroupModel,
        EventHandler<Exception> errorHandler) 
        where TDataSerializable : class, IDataModelDeserializable where TModel : class, IGroupable where TGroupedList : class, IGroupedList<TModel>
    {
        ArgumentNullException.ThrowIfNull(results);

        var c = results.AsCouchbaseLiteCollection();
        // This overload passes no item to append, so grouped collections never get one.
        var c1 = new CouchbaseLiteObservableCollection<TDataSerializable, TModel>(logger, c, parser, errorHandler);
        var c2 = new CouchbaseLiteObservableGroupCollection<TDataSerializable, TModel, TGroupedList>(c1, getGroupModel);
        return c2;
    }

    public static CbLiteCollection<TDataModelDeserializable> AsCbLiteCollection<TDataModelDeserializable>(this IEnumerable<TDataModelDeserializable> results)
        where TDataModelDeserializable : class, Application.Interfaces.Data.IDataModelDeserializable
    {
        ArgumentNullException.ThrowIfNull(results);

        return results.EnsureType<CbLiteCollection<TDataModelDeserializable>>();
    }

    public static Result AsCbLiteResult(this IEnumerable<object> results)
    {
        return results.EnsureType<Result>();
    }

    /// <summary>
    /// Throws for a null or empty key, and throws ArgumentException unless the row is an
    /// IDictionaryObject.
    /// </summary>
    public static DateTimeOffset? GetDataEntityDateTimeOffsetWorkaround(this IEnumerable<KeyValuePair<string, object?>> keyValuePairs, string key)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);

        return MyDateTimeOffsetParsingWorkaround(keyValuePairs.EnsureType<IDictionaryObject>().GetValue(key));
    }

    /// <summary>
    /// Normalises whatever the document holds into a DateTimeOffset. Only a null value yields null.
    /// A value that is neither a date nor a parsable string yields DateTimeOffset.MinValue, so
    /// callers cannot tell it apart from a real minimum date.
    /// </summary>
    private static DateTimeOffset? MyDateTimeOffsetParsingWorkaround(object? value)
    {
        switch (value)
        {
            case null:
                return null;
            case DateTimeOffset offset:
                return offset;
            case DateTime time:
                // ToUniversalTime treats a DateTime of Unspecified kind as local time. The result
                // always carries a zero offset.
                return new DateTimeOffset(time.ToUniversalTime());
            // Parsing uses the current culture, so the same text can parse differently or fail on
            // another device locale.
            case string s when DateTimeOffset.TryParse(s, out var dateTimeOffset):
                return dateTimeOffset;
            default:
                return DateTimeOffset.MinValue;
        }
    }
}

/*
 * Wraps a Couchbase Lite query as an enumerable of parsed items. The first enumeration runs the
 * query once through a Lazy. A live subscription replaces that Lazy with each new result set, so
 * later enumerations see the newest results without rerunning the query. Parsing is deferred, so
 * the parser is called again for each row on every enumeration.
 */
using System.Collections;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Models;
using Microsoft.Extensions.Logging;
using Extensions.CouchbaseLite.Extensions;

namespace Extensions.CouchbaseLite.Collections;

public class CouchbaseLiteCollection<T> : IEnumerable<T>, IDisposable
{
    public CouchbaseLiteCollection(string databaseName, string queryName, IQuery query,
        Func<Result, T> dataParser, ILogger? logger)
    {
        _databaseName = databaseName;
        _query = query;
        _dataParser = dataParser;
        _logger = logger;

        // Nothing runs until the first enumeration; the Lazy then caches the sequence returned by
        // GetResults.
        _lazyResult = new Lazy<IEnumerable<T>>(GetResults);
        _queryName = queryName;
    }

    public IDisposable SubscribeForNotifications(EventHandler<IEnumerable<T>> updateHandler,
        EventHandler<Exception> errorHandler)
    {
        // The scheduler is captured at subscription time, so change callbacks run on the caller's
        // synchronization context (such as a UI thread) when one exists, otherwise on the thread
        // pool.
        var scheduler = SynchronizationContext.Current != null
            ? TaskScheduler.FromCurrentSynchronizationContext()
            : TaskScheduler.Default;

        var listenerToken = _query.AddChangeListener(scheduler, (_, args) =>
        {
            try
            {
                if (args.Error != null)
                {
                    errorHandler.Invoke(this, args.Error);
                }
                else
                {
                    var start = DateTime.UtcNow;
                    var results = args.Results.AllResults();
                    _logger?.LogQueryCompleted(_databaseName, _queryName,
                        results.Count, Convert.ToInt32(DateTime.UtcNow.Subtract(start).TotalMilliseconds));

                    var data = results
                        .Select(ParseObject);
                    // Swapping the Lazy makes later enumerations return this newest result set
                    // instead of the first one.
                    _lazyResult = new Lazy<IEnumerable<T>>(() => data);

                    updateHandler.Invoke(this, data);
                }
            }
            catch (Exception e)
            {
                // Exceptions from parsing, which happens as updateHandler enumerates, or from
                // updateHandler itself go to errorHandler instead of escaping the listener.
                errorHandler.Invoke(this, e);
            }
        });

        // Disposing the returned handle removes only the listener; the query stays open until
        // Dispose.
        return new DisposableAction(() =>
        {
            _logger?.LogDisposing(this, $"ListenerToken for {_queryName}");
            listenerToken.Remove();
            _logger?.LogDisposed(this, $"ListenerToken for {_queryName}");
        });
    }

    private IEnumerable<T> GetResults()
    {
        var start = DateTime.UtcNow;
        var results = _query.Execute().AllResults();
        _logger?.LogQueryCompleted(_databaseName, _queryName,
            results.Count, Convert.ToInt32(DateTime.UtcNow.Subtract(start).TotalMilliseconds));

        // The rows are already materialized, but Select is deferred, so the parser runs again on
        // every enumeration.
        return results.Select(ParseObject);
    }

    /// <summary>
    /// The unused index parameter matches the indexed Select overload.
    /// </summary>
    private T ParseObject(Result result, int _)
    {
        return _dataParser(result);
    }

    #region IEnumerable

    public IEnumerator<T> GetEnumerator()
    {
        return _lazyResult.Value.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
        _logger?.LogDisposing(this, $"Query for {_queryName}");
        _query.Dispose();
        _logger?.LogDisposed(this, $"Query for {_queryName}");
    }

    #endregion

    #region Private members

    private readonly Func<Result, T> _dataParser;
    private readonly ILogger? _logger;
    private readonly string _databaseName;
    private readonly IQuery _query;
    private readonly string _queryName;
    private Lazy<IEnumerable<T>> _lazyResult;

    #endregion
}

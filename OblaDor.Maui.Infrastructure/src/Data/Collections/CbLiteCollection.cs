/*
 * Wraps a Couchbase Lite query as an enumerable of deserialized models, plus an optional live
 * change feed. Enumeration runs the query once, on first use, through a Lazy, logs the row count
 * and elapsed milliseconds, and maps each row through the deserializer. SubscribeForNotifications
 * registers a change listener that swaps in the new rows and hands them to the caller's handler on
 * a task. Errors go to errorHandler instead of being thrown. Dispose disposes the query, while
 * each subscription is removed by disposing the token it returned.
 */
using System.Collections;
using OblaDor.Maui.Application.Events;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Infrastructure.Logging;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Data.Collections;

public class CbLiteCollection<TDataModelDeserializable> : IEnumerable<TDataModelDeserializable>, IDisposable
	where TDataModelDeserializable : class, IDataModelDeserializable
{
	/// <summary>
	/// Not readonly, because the change listener replaces it with each new result set.
	/// </summary>
	private Lazy<IEnumerable<TDataModelDeserializable>> _lazyResult;
	private readonly ILogger _logger;
	private readonly string _databaseName;

	private readonly IQuery _query;
	private readonly IDataModelDeserializer _dataModelDeserializer;
	private readonly string _queryName;

	/// <summary>
	/// Leaves the query, deserializer, logger and lazy result unset, so a subclass using this
	/// constructor supplies its own behaviour.
	/// </summary>
	protected CbLiteCollection()
	{
		_databaseName = string.Empty;
		_queryName = string.Empty;
	}

	public CbLiteCollection(string databaseName, string queryName, IQuery query, IDataModelDeserializer dataModelDeserializer,
		ILogger logger)
	{
		ArgumentNullException.ThrowIfNull(query);
		ArgumentNullException.ThrowIfNull(dataModelDeserializer);

		_databaseName = databaseName;
		_query = query;

		_dataModelDeserializer = dataModelDeserializer;
		_logger = logger;
		// Nothing runs here; the query first executes when the collection is enumerated.
		_lazyResult = new(GetResults);

		_queryName = queryName;
	}

	public virtual IDisposable SubscribeForNotifications(
		EventHandler<QueryResultChangedEventArgs<TDataModelDeserializable>> eventHandlerToRunInBackgroundThread,
		EventHandler<Exception> errorHandler)
	{
		var listenerToken = _query.AddChangeListener(null, (sender, args) =>
		{
			try
			{
				// On a query error the previous lazy result stays in place.
				if (args.Error is not null)
				{
					errorHandler(this, args.Error);
					return;
				}

				var before = DateTime.UtcNow;
				// AllResults materializes the rows so their count can be logged.
				var results = args.Results.AllResults();
				_logger?.LogQueryCompleted(_databaseName, _queryName, results.Count,
					Convert.ToInt32(DateTime.UtcNow.Subtract(before).TotalMilliseconds));

				var newResults = results.Select(ParseObject);
				// Later enumerations return these rows without re-running the query, but Select is
				// deferred, so each enumeration deserializes the rows again.
				_lazyResult = new Lazy<IEnumerable<TDataModelDeserializable>>(() => newResults);

				// The handler is scheduled on the synchronization context captured at this point
				// in the callback, or on the default scheduler where the callback has none; a
				// faulted task is logged and routed to errorHandler, not thrown.
				Task.Factory.StartNew(() =>
					{
						eventHandlerToRunInBackgroundThread(this,
							new QueryResultChangedEventArgs<TDataModelDeserializable>(newResults, _queryName,
								(exc) => errorHandler(this, exc)));
					}, CancellationToken.None, TaskCreationOptions.None, SynchronizationContext.Current is null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext())
					.SafeFireAndForgetWithTypeLogging<Task>(nameof(SubscribeForNotifications), _logger, exc => errorHandler(this, exc));
			}
			catch (Exception ex)
			{
				// Keeps any exception from escaping into the listener callback.
				errorHandler(this, ex);
			}
		});

		// Disposing the returned object removes the listener.
		return new DisposableAction(listenerToken.Remove);
	}

	private IEnumerable<TDataModelDeserializable> GetResults()
	{
		var before = DateTime.UtcNow;
		var results = _query.Execute().AllResults();
		_logger?.LogQueryCompleted(_databaseName, _queryName, results.Count, Convert.ToInt32(DateTime.UtcNow.Subtract(before).TotalMilliseconds));

		return results.Select(ParseObject);
	}

	/// <summary>
	/// The index from Select's indexed overload is ignored.
	/// </summary>
	private TDataModelDeserializable ParseObject(Result result, int arg2) {
		return _dataModelDeserializer.DeserializeDataModel<TDataModelDeserializable>(result);
    }

	public IEnumerator<TDataModelDeserializable> GetEnumerator() => _lazyResult.Value.GetEnumerator();

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	public void Dispose() => _query.Dispose();
}

/*
 * Keeps a bindable list of models in step with a live query. The constructor subscribes at once.
 * Each result change is mapped through the parser with a running index and optionally followed by
 * a trailing item. The list is then applied on the main thread through SetRange, which disposes
 * the old items and raises CbLiteObservableCollectionChanged for listeners such as the group
 * collection. The initial-load callback fires after the first applied result set only. Dispose
 * stops updates and disposes the query and the current items, while Unsubscribe only stops
 * updates.
 */
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Events;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Infrastructure.Data.Events;
using Couchbase.Lite.Query;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;

namespace OblaDor.Maui.Infrastructure.Data.Collections;

public class CbLiteObservableCollection<TDataModelDeserializable, TModel> : BetterObservableCollection<TModel>, IObservableDisposableCollection<TModel>
	where TDataModelDeserializable : class, IDataModelDeserializable
    where TModel : class
{
	private IDisposable _subscription;
	/// <summary>
	/// Read and set only inside the main-thread lambda, after the first SetRange.
	/// </summary>
	private bool _initialResultsLoaded;
	private readonly EventHandler<Exception> _errorHandler;
	private readonly Action _initialResultsLoadedCallback;
	/// <summary>
	/// Reused on every update, so DisposeItems never disposes it.
	/// </summary>
	private readonly TModel _itemToAppend;
	private readonly ILogger _logger;
	private readonly CbLiteCollection<TDataModelDeserializable> _results;
	private readonly Func<TDataModelDeserializable, int, TModel> _parser;

	public event NotifyCbLiteObservableCollectionChangedEventHandler<TModel> CbLiteObservableCollectionChanged;

	public CbLiteObservableCollection(
		ILogger logger,
		CbLiteCollection<TDataModelDeserializable> results,
		Func<TDataModelDeserializable, int, TModel> parser,
		EventHandler<Exception> errorHandler,
		Action initialResultsLoadedCallback = null,
		TModel itemToAppend = null)
	{
		_logger = logger;
		_results = results;
		_parser = parser;
		_errorHandler = errorHandler;
		_initialResultsLoadedCallback = initialResultsLoadedCallback;
		_itemToAppend = itemToAppend;

		_subscription = _results.SubscribeForNotifications(OnQueryResultChanged, OnQueryResultError);
	}

	/// <summary>
	/// Old items are disposed before being replaced, and listeners receive the full new contents,
	/// not a diff.
	/// </summary>
	public override void SetRange(IEnumerable<TModel> items)
	{
		DisposeItems();

		base.SetRange(items);

		OnCbLiteObservableCollectionChanged(new NotifyCbLiteObservableCollectionChangedEventArgs<TModel>(Items));
	}

	private void OnCbLiteObservableCollectionChanged(NotifyCbLiteObservableCollectionChangedEventArgs<TModel> e)
	{
		CbLiteObservableCollectionChanged?.Invoke(this, e);
	}

	private void OnQueryResultChanged(object sender, QueryResultChangedEventArgs<TDataModelDeserializable> args)
	{
		try
		{
			var newItems = new List<TModel>();

			// Empty results get no trailing item: 0 rows give an empty list, while 3 rows give 4
			// entries when _itemToAppend is set.
			var isEmpty = true;
			int index = 0;
			var startedParsingAt = DateTime.Now;
			foreach (var item in args.NewResults)
			{
				// The index is the zero-based position in the results, so the first row is parsed
				// with 0.
				var model = _parser(item, index++);
				_logger?.LogModelCreated(model);

				newItems.Add(model);
				isEmpty = false;
			}

			_logger?.LogParsedQueryResults(args.QueryName, newItems.Count, typeof(TModel),
				(DateTime.Now - startedParsingAt).TotalMilliseconds);

			if (!isEmpty && _itemToAppend is not null)
			{
				newItems.Add(_itemToAppend);
			}

			// The list is built on the notification thread and applied on the main thread, because
			// these changes drive the UI. A failure there goes to args.ErrorHandler.
			MainThread.InvokeOnMainThreadAsync(() =>
			{
				SetRange(newItems);
				if (!_initialResultsLoaded)
				{
					_initialResultsLoadedCallback?.Invoke();
					_initialResultsLoaded = true;
				}
			}).SafeFireAndForgetWithTypeLogging<Task>(nameof(OnQueryResultChanged), _logger, args.ErrorHandler);
		}
		catch (Exception exc)
		{
			// A parser failure reaches args.ErrorHandler, which in CbLiteCollection calls the
			// subscription's error handler and so ends in _errorHandler.
			args.ErrorHandler(exc);
		}
	}

	public void Dispose()
	{
		_logger?.LogDisposing<CbLiteObservableCollection<TDataModelDeserializable, TModel>>(this);

		// Stops further notifications before the query and items are disposed.
		DisposeSubscription();
		_results.Dispose();
		DisposeItems();

		_logger?.LogDisposed<CbLiteObservableCollection<TDataModelDeserializable, TModel>>(this);
	}

	private void DisposeItems()
	{
		foreach (var item in Items)
		{
			if (!ReferenceEquals(item, _itemToAppend) && item is IDisposable disposable)
			{
				disposable.Dispose();
			}
		}
	}

	private void OnQueryResultError(object sender, Exception exc)
	{
		_errorHandler(this, exc);
	}

	private void DisposeSubscription()
	{
		_subscription?.Dispose();
		_subscription = null;
	}

	/// <summary>
	/// Leaves the query and items alive. A repeated call does nothing because the subscription is
	/// nulled.
	/// </summary>
	public void Unsubscribe() => DisposeSubscription();
}

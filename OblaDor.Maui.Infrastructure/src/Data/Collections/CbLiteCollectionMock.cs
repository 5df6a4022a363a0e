/*
 * Test double that never queries: each subscription posts the fixed results once to the update
 * handler on a thread-pool task, under the name "MockQuery", and its error callback and returned
 * disposable do nothing.
 */
using OblaDor.Maui.Application.Events;
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Infrastructure.Data.Collections;

public class CbLiteCollectionMock<TDataModelDeserializable> : CbLiteCollection<TDataModelDeserializable>
	where TDataModelDeserializable : class, IDataModelDeserializable
{
	private readonly IEnumerable<TDataModelDeserializable> _results;

	public CbLiteCollectionMock(IEnumerable<TDataModelDeserializable> results) => _results = results;

	public override IDisposable SubscribeForNotifications(
		EventHandler<QueryResultChangedEventArgs<TDataModelDeserializable>> updateHandler,
		EventHandler<Exception> errorHandler)
	{
		_ = Task.Run(() =>
			updateHandler(this, new QueryResultChangedEventArgs<TDataModelDeserializable>(_results, "MockQuery",
				(exc) => _ = 4)));

		return new DisposableAction(() => _ = 4);
	}
}

/*
 * Event arguments that deliver a named query's latest results, limited to deserializable data
 * model classes, together with an optional error callback that stays settable. The results are
 * stored as the given enumerable reference.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Application.Events;

public class QueryResultChangedEventArgs<TDataModelDeserializable> : EventArgs
	where TDataModelDeserializable : class, IDataModelDeserializable
{
	public IEnumerable<TDataModelDeserializable> NewResults { get; }
	public string QueryName { get; }
	public Action<Exception>? ErrorHandler { get; set; }
    
	public QueryResultChangedEventArgs(IEnumerable<TDataModelDeserializable> newResults, string queryName, 
		Action<Exception>? errorHandler)
	{
		NewResults = newResults;
		QueryName = queryName;
		ErrorHandler = errorHandler;
	}
}

/*
 * Adds no behaviour: the constructor forwards every argument to CbLiteCollection, so instances
 * enumerate and notify exactly like the base type, with rows mapped through the given
 * deserializer.
 */
using OblaDor.Maui.Application.Events;
using OblaDor.Maui.Application.Interfaces.Data;
using Couchbase.Lite.Query;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Data.Collections;

public class CbLiteDeserializingCollection<TDataModelDeserializable> : CbLiteCollection<TDataModelDeserializable>
	where TDataModelDeserializable : class, IDataModelDeserializable
{
	public CbLiteDeserializingCollection(string databaseName, string queryName, IQuery query,
		IDataModelDeserializer dataModelDeserializer, ILogger logger)
		: base(databaseName, queryName, query, dataModelDeserializer, logger)
	{
	}

}

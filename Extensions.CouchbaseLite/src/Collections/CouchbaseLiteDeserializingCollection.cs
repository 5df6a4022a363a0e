using Microsoft.Extensions.Logging;
using Extensions.CouchbaseLite.Models;
using Couchbase.Lite.Query;

namespace Extensions.CouchbaseLite.Collections;

/// <summary>
/// A collection that queries and returns a custom deserialize type
/// </summary>
/// <typeparam name="TDataModelDeserializable">The deserializable data container class</typeparam>
public class CouchbaseLiteDeserializingCollection<TDataModelDeserializable> : CouchbaseLiteCollection<TDataModelDeserializable>
    where TDataModelDeserializable : class, IDataModelDeserializable {
    /// <summary>
    /// The constructor
    /// </summary>
    /// <param name="databaseName">The database the query is executed against</param>
    /// <param name="queryName">The query instance identifier</param>
    /// <param name="query">The query</param>
    /// <param name="dataModelDeserializer">The deserializer to use</param>
    /// <param name="logger">The logger</param>
    public CouchbaseLiteDeserializingCollection(string databaseName, string queryName, IQuery query,
        IDataModelDeserializer dataModelDeserializer, ILogger logger) : base(databaseName, queryName, query,
        dataModelDeserializer.DeserializeDataModel<TDataModelDeserializable>, logger) {
    }
}

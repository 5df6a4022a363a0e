using Couchbase.Lite.Query;

namespace Extensions.CouchbaseLite.Models;
/// <summary>
/// Interface for dependency injection of data model deserializer implementations.
/// </summary>
public interface IDataModelDeserializer {
    /// <summary>
    /// Deserializes the <see cref="IDataModelDeserializable"/> from the query
    /// result of a couchbase lite query
    /// </summary>
    /// <param name="result">The query result</param>
    /// <returns>The right instance of a IDataModelDeserializable deserialized</returns>
    TDataModelDeserializable DeserializeDataModel<TDataModelDeserializable>(Result result)
            where TDataModelDeserializable : class, IDataModelDeserializable;
}

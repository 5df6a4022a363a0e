using Couchbase.Lite.Query;

namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// Interface for deserialization of a custom data models
/// </summary>
public interface IDataModelDeserializable {
    /// <summary>
    /// Deserializes the <see cref="IDataModelDeserializable"/> from a couchbase lite query row depictions.
    /// </summary>
    /// <param name="result">The query result row</param>
    /// <param name="dataEntityDeserializer">Deserializer for querying custom data entities</param>
    /// <returns>The new instance of a IDataModelDeserializable deserialized</returns>
    IDataModelDeserializable Deserialize(Result result, IDataEntityDeserializer dataEntityDeserializer);
}

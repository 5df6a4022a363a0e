using Couchbase.Lite.Query;

namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// Data entity deserializer for querying of data.
/// </summary>
public interface IDataEntityDeserializer {
    /// <summary>
    /// Deserializes the <see cref="IDataEntityReadOnly"/> from the query
    /// result of a couchbase lite query
    /// </summary>
    /// <param name="result">The query result</param>
    /// <returns>The new instance of a IDataEntityReadOnly deserialized</returns>
    TDataEntityReadOnly DeserializeDataEntity<TDataEntityReadOnly>(Result result)
        where TDataEntityReadOnly : class, IDataEntityReadOnly;
}

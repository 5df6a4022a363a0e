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

    /// <summary>
    /// As above; the entity argument only lets a dynamic call infer its type.
    /// </summary>
    TDataEntityReadOnly? DeserializeDataEntity<TDataEntityReadOnly>(Result result, TDataEntityReadOnly dataEntity)
        where TDataEntityReadOnly : class, IDataEntityReadOnly;

    /// <summary>
    /// Reads the "{Name}Exists" column that <see cref="Services.IQueryHelper.GetExistsSelectResult{TDataEntityReadOnly}"/> selects.
    /// </summary>
    bool DeserializeDataEntityExists<TDataEntityReadOnly>(Result result)
        where TDataEntityReadOnly : class, IDataEntityReadOnly;
}

namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// For implementation by custom classes to allow them to be
/// deserialized instantiated from the queryResult of a couchbase query
/// </summary>
public interface IDataDeserializable {
    /// <summary>
    /// Deserializes the <see cref="IDataDeserializable"/> from a queryResults row.
    /// </summary>
    /// <param name="row">The query result row</param>
    /// <returns>The new instance of a DataDeserializable deserialized</returns>
    IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row);

}

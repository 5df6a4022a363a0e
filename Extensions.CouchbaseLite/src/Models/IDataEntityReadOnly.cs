namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// A data entity that can be read from a couchbase lite collection: deserializable from a query
/// result row, with the document metadata and the audit fields.
/// </summary>
public interface IDataEntityReadOnly : IDataDeserializable, IMetadata, IAuditable {
}

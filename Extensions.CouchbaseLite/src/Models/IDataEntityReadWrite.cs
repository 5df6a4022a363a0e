namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// A data entity that can also be serialized and saved to a couchbase lite collection.
/// </summary>
public interface IDataEntityReadWrite : IDataEntityReadOnly, IDataSerializable {
}

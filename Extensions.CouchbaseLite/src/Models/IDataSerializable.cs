namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// For implementation by custom classes to allow them to be
/// deserialized to entity built from a query of couchbase
/// lite and serialized into an entity for storage.
/// </summary>
public interface IDataSerializable : IDataDeserializable {
    /// <summary>
    /// Serializes the <see cref="IDataSerializable"/> into a dictionary for saving to a
    /// couchbase lite mainMutableDocument.
    /// </summary>
    /// <returns>Of the data entity serialized into a dictionary</returns>
    IDictionary<string, object> Serialize();
}

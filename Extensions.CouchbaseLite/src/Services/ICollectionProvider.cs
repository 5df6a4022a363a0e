using Couchbase.Lite;
using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Interface containing the base functionality of a provider class that produces collections to back the datasource
/// </summary>
internal interface ICollectionProvider {
    /// <summary>
    /// Gets the database name
    /// </summary>
    /// <returns>The database name</returns>
    string DatabaseName { get; }

    /// <summary>
    /// Gets a <see cref="Collection"/> instance based on the name and scope.
    /// </summary>
    /// <param name="name">The name</param>
    /// <param name="scope">The scope</param>
    /// <returns>The collection instance</returns>
    Collection GetCollection(string name, string scope);

    /// <summary>
    /// Gets a <see cref="IDataEntityReadOnly"/> based on the name and scope
    /// </summary>
    /// <param name="name">The name</param>
    /// <param name="scope">The scope</param>
    /// <param name="collectionMetadata">The collection metadata</param>
    /// <returns>The <see cref="IDataEntityReadOnly"/> instance based on the name and scope</returns>
    IDataEntityReadOnly GetDataEntity(string name, string scope, out CollectionMetadata collectionMetadata);

    /// <summary>
    /// Purges the documents from collection
    /// </summary>
    /// <param name="dataEntity">The data entity</param>
    /// <typeparam name="TDataEntity">The data entity type</typeparam>
    void PurgeDocumentsFromCollection<TDataEntity>(TDataEntity dataEntity)
        where TDataEntity : IDataEntityReadOnly;
}

using Couchbase.Lite;
using Extensions.CouchbaseLite.Models;
using Couchbase.Lite.Sync;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Interface containing the base functionality of CRUD actions against a couchbase lite database and any sync capabilities
/// </summary>
public interface IDataManager {
    /// <summary>
    /// Gets the database name.
    /// </summary>
    string DatabaseName { get; }

    /// <summary>
    /// Save a new or updated entity to the datasource
    /// </summary>
    /// <param name="dataEntity">The entity to save</param>
    /// <returns>The documentId of the saved mainMutableDocument</returns>
    /// <typeparam name="TDataEntityReadWrite">The entity type to save must implement the <see cref="IDataEntityReadWrite"/> interface</typeparam>
    string Save<TDataEntityReadWrite>(TDataEntityReadWrite dataEntity) where TDataEntityReadWrite : IDataEntityReadWrite;

    /// <summary>
    /// Save batch of new or updated entities to the datasource
    /// </summary>
    /// <param name="dataEntities">The entities to save</param>
    /// <returns>The documentIds of the saved mainMutableDocuments</returns>
    /// <typeparam name="TDataEntityReadWrite">The entity type to save must implement the <see cref="IDataEntityReadWrite"/> interface</typeparam>
    string[] SaveBatch<TDataEntityReadWrite>(params TDataEntityReadWrite[] dataEntities) where TDataEntityReadWrite : IDataEntityReadWrite;

    /// <summary>
    /// Delete an entity from the datasource
    /// </summary>
    /// <param name="dataEntity">The entity to delete</param>
    /// <typeparam name="TDataEntityReadWrite">The entity type to delete must implement the <see cref="IDataEntityReadWrite"/> interface</typeparam>
    /// <returns>The documentId of the delete mainMutableDocument</returns>
    string Delete<TDataEntityReadWrite>(TDataEntityReadWrite dataEntity) where TDataEntityReadWrite : IDataEntityReadWrite;

    /// <summary>
    /// Delete batch of entities from the datasource
    /// </summary>
    /// <param name="dataEntities">The entities to delete</param>
    /// <typeparam name="TDataEntityReadWrite">The entity type to delete must implement the <see cref="IDataEntityReadWrite"/> interface</typeparam>
    /// <returns>The documentIds of the delete mainMutableDocuments</returns>
    string[] DeleteBatch<TDataEntityReadWrite>(params TDataEntityReadWrite[] dataEntities) where TDataEntityReadWrite : IDataEntityReadWrite;

    /// <summary>
    /// Purges the documents from collection.
    /// </summary>
    /// <param name="dataEntities">The data entities to purge</param>
    /// <typeparam name="TDataEntity">The entity type must implement the <see cref="Models.IDataEntityReadOnly"/> interface</typeparam>
    void PurgeDocumentsFromCollection<TDataEntity>(IEnumerable<TDataEntity> dataEntities)
        where TDataEntity : IDataEntityReadOnly;

    /// <summary>
    /// Returns the collection that backs the entity type given as the type argument, so no entity
    /// instance is needed to find it. The collection's metadata comes back through the out
    /// parameter, and the language requires it to be assigned whenever the method returns normally.
    /// If the call throws, the caller must not use the metadata variable. This is the only member
    /// here that hands out a raw Couchbase Lite collection. Code that writes through that
    /// collection directly does not go through Save, Delete or the batch methods. Read-only entity
    /// types are accepted, so it also serves types that cannot be saved through this manager.
    /// </summary>
    Collection GetCollection<TDataEntityReadOnly>(out CollectionMetadata dataEntityMetaData)
        where TDataEntityReadOnly : IDataEntityReadOnly;

    /// <summary>
    /// Gets the collection metadata of the entity type.
    /// </summary>
    CollectionMetadata GetCollectionMetadata<TDataEntity>() where TDataEntity : IDataEntityReadOnly;

    /// <summary>
    /// Gets the collection metadata of the entity's type; the argument only lets a dynamic call
    /// infer that type.
    /// </summary>
    CollectionMetadata GetCollectionMetadata<TDataEntity>(TDataEntity dataEntity) where TDataEntity : IDataEntityReadOnly;

    /// <summary>
    /// Gets the template instance registered for the entity type.
    /// </summary>
    IDataEntityReadOnly GetDataEntity<TDataEntity>();
}

using Extensions.CouchbaseLite.Configuration;

using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Base interface containing the base functionality of a datasource and a way to setup dependency injection
/// </summary>
public interface IDataSource : IDisposable {
    /// <summary>
    /// Gets the data entity deserializer.
    /// </summary>
    IDataEntityDeserializer DataDeserializer { get; }

    /// <summary>
    /// Gets the data model deserializer.
    /// </summary>
    IDataModelDeserializer DataModelDeserializer { get; }

    /// <summary>
    /// Gets the data sync manager.
    /// </summary>
    ISyncManager SyncManager { get; }

    /// <summary>
    /// Gets the data manager.
    /// </summary>
    IDataManager DataManager { get; }

    /// <summary>
    /// Gets the query helper.
    /// </summary>
    IQueryHelper QueryHelper { get; }

    /// <summary>
    /// Gets the entity with the meta id, or null when there is none or it is soft-deleted.
    /// </summary>
    TDataEntityReadOnly? Get<TDataEntityReadOnly>(string id) where TDataEntityReadOnly : class, IDataEntityReadOnly;
}

/*
 * Builds a Couchbase Lite data source that owns a data manager, a sync manager and a query helper,
 * and exposes them through read-only interface properties. Create runs the private constructor and
 * then Initialize on the data manager, so callers receive an initialized instance. The sync
 * manager and query helper are both built from the data manager, and collection change events are
 * routed to the logger. CollectionMetadata derives per-collection column aliases from the
 * collection name, which the soft-delete lookup uses to read IDs back from query results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Couchbase.Lite;
using Couchbase.Lite.Logging;
using Couchbase.Lite.Query;
using Microsoft.Extensions.Logging;
using Extensions.CouchbaseLite.Configuration;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Each alias appends a fixed suffix to Name, so a collection named orders yields ordersId,
/// ordersExpiration, ordersSequence and so on; aliases from two collections in one query stay
/// distinct as long as their names differ.
/// </summary>
public class CollectionMetadata
{
  public string Name { get; }

  public string Scope { get; }

  public bool PurgeSoftDeletedData { get; }

  public string IdAlias => $"{Name}Id";

  public string ExpirationAlias => $"{Name}Expiration";

  public string SequenceAlias => $"{Name}Sequence";

  public string RevisionIdAlias => $"{Name}RevisionId";

  public string IsDeletedAlias => $"{Name}IsDeleted";

  public string ExistsAlias => $"{Name}Exists";

  public CollectionMetadata(string name, string scope, bool purgeSoftDeletedData)
  {
    Name = name;
    Scope = scope;
    PurgeSoftDeletedData = purgeSoftDeletedData;
  }
}

public class CouchbaseDataSource : IDataSource, IDisposable, ISoftDeletedMetaIdsProvider
{
  private readonly ILogger<CouchbaseDataSource> _logger;

  private readonly DataManager _dataManager;

  private readonly SyncManager _syncManager;

  private readonly QueryHelper _queryHelper;

  public IDataEntityDeserializer DataDeserializer => _dataManager;

  public IDataModelDeserializer DataModelDeserializer => _dataManager;

  public ISyncManager SyncManager => _syncManager;

  public IDataManager DataManager => _dataManager;

  public IQueryHelper QueryHelper => _queryHelper;

  /// <summary>
  /// This is the only way to get an instance because the constructor is private, and it runs
  /// Initialize before returning the object.
  /// </summary>
  public static CouchbaseDataSource Create
  (
    DataSourceConfiguration dataSourceConfiguration,
    ICertificateProvider? certificateProvider = null,
    ILoggerFactory? loggerFactory = null
  )
  {
    var dataSource = new CouchbaseDataSource(dataSourceConfiguration, certificateProvider, loggerFactory);
    dataSource.Initialize();

    return dataSource;
  }

  private CouchbaseDataSource
  (
    DataSourceConfiguration dataSourceConfiguration,
    ICertificateProvider? certificateProvider = null,
    ILoggerFactory? loggerFactory = null
  )
  {
    ArgumentNullException.ThrowIfNull(dataSourceConfiguration);

    // The logger stays null when no factory is given, which is why every log call in this class
    // goes through the null-conditional operator.
    _logger = loggerFactory?.CreateLogger<CouchbaseDataSource>() ?? default;
    // The change callback only logs the database name, the changed document count and the
    // collection's full name; this instance is also passed to the data manager.
    _dataManager = new(
      dataSourceConfiguration.DatabaseConfiguration,
      (_, e) => { _logger?.LogCollectionChanged(e.Database.Name, e.DocumentIDs.Count, e.Collection.FullName); },
      this,
      loggerFactory);
    _syncManager = new(
      _dataManager.DatabaseName,
      dataSourceConfiguration.SyncConfigurations,
      _dataManager,
      certificateProvider,
      loggerFactory);
    _queryHelper = new(_dataManager);
    // These branches only read Couchbase Lite's global custom and file log sinks to report whether
    // they were set; neither sink is configured here.
    if (LogSinks.Custom != null)
    {
      _logger?.LogCouchbaseLiteCustomLoggingInitialized(_dataManager.DatabaseName, LogSinks.Custom.Level);
    }
    else
    {
      _logger?.LogCouchbaseLiteCustomLoggingNotInitialized(_dataManager.DatabaseName);
    }

    if (LogSinks.File != null)
    {
      _logger?.LogCouchbaseLiteFileLoggingInitialized(_dataManager.DatabaseName, LogSinks.File.Directory,
        LogSinks.File.Level);
    }
    else
    {
      _logger?.LogCouchbaseLiteFileLoggingNotInitialized(_dataManager.DatabaseName);
    }
  }

  private void Initialize()
  {
    _dataManager.Initialize();
  }

  public void Dispose()
  {
    // The sync manager was built on the data manager, so it is disposed first and released before
    // the data manager it uses.
    _syncManager.Dispose();
    _dataManager.Dispose();
  }

  public string[] GetSoftDeletedDocumentMetaIds<TDataEntity>(TDataEntity dataEntity)
    where TDataEntity : IDataEntityReadOnly
  {
    _dataManager.GetCollection<TDataEntity>(out var collection);
    _logger?.LogQueryingForSoftDeletedDocuments(_dataManager.DatabaseName, collection.Name);

    // Selects only the meta ID of documents whose deletedOn property is valued, meaning neither
    // null nor missing, under the collection's IdAlias so the loop below can read it back by that
    // name.
    var documentIds = QueryBuilder
      .Select(SelectResult.Expression(Meta.ID.From(collection.Name)).As(collection.IdAlias))
      .From(_queryHelper.GetDataSource<TDataEntity>())
      .Where(_queryHelper.GetPropertyExpression<TDataEntity>("deletedOn").IsValued())
      .Execute()
      .AllResults();

    var list = new List<string>();
    foreach (var result in documentIds)
    {
      var documentId = result.GetString(collection.IdAlias);
      // Rows with a null or empty ID are skipped, so the array can be shorter than the row count
      // and is empty when nothing is soft-deleted.
      if (!string.IsNullOrEmpty(documentId))
      {
        list.Add(documentId);
      }
    }

    _logger?.LogQueriedForSoftDeletedDocuments(_dataManager.DatabaseName, list.Count, collection.Name, list.ToArray());

    return list.ToArray();
  }

  /// <summary>
  /// Queries the collection of TDataEntityReadOnly by meta ID; a soft-deleted document is not
  /// found.
  /// </summary>
  public TDataEntityReadOnly? Get<TDataEntityReadOnly>(string id)
    where TDataEntityReadOnly : class, IDataEntityReadOnly
  {
    var result = QueryBuilder
      .Select(_queryHelper.GetSelectResults<TDataEntityReadOnly>())
      .From(_queryHelper.GetDataSource<TDataEntityReadOnly>())
      .Where(_queryHelper.GetMetaIdExpression<TDataEntityReadOnly>().EqualTo(Expression.String(id))
        .And(_queryHelper.GetIsNotDeletedExpression<TDataEntityReadOnly>()))
      .Execute()
      .AllResults()
      .FirstOrDefault();

    // Only the first matching row is used, and no match returns null rather than throwing.
    return result is null ? null : _dataManager.DeserializeDataEntity<TDataEntityReadOnly>(result);
  }
}

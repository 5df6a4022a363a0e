using Couchbase.Lite;
using Couchbase.Lite.Query;

using Extensions.CouchbaseLite.Configuration;
using DatabaseConfiguration = Extensions.CouchbaseLite.Configuration.DatabaseConfiguration;
using Extensions.CouchbaseLite.Exceptions;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

using Microsoft.Extensions.Logging;

namespace Extensions.CouchbaseLite.Services
{
    /// <summary>
    /// Generic data manager for creating databases, accessing collections, and saving/querying data entities.
    /// </summary>
    public class DataManager
      : IDataManager, IDataEntityDeserializer, IDataModelDeserializer, ICollectionProvider, IDisposable
    {
        private Database? _database = null;

        /// <summary>
        /// The dictionaries are keyed by CLR type, so each entity type maps to exactly one
        /// collection.
        /// </summary>
        private readonly Dictionary<Type, CollectionMetadata> _collectionMetadataByDataEntityType = [];
        private readonly DatabaseConfiguration _databaseConfiguration;
        private readonly EventHandler<CollectionChangedEventArgs>? _collectionChangedEventHandler;
        private readonly ISoftDeletedMetaIdsProvider _softDeletedMetaIdsProvider;
        private readonly ILogger<DataManager>? _logger;
        private readonly Couchbase.Lite.DatabaseConfiguration _couchbaseLiteDatabaseConfiguration;
        /// <summary>
        /// These tokens are kept so that every listener can be removed when the database is
        /// disposed.
        /// </summary>
        private readonly Dictionary<Collection, ListenerToken> _listenerTokensByCollection = [];
        private readonly Dictionary<Type, IDataEntityReadOnly> _dataEntityInstancesByType = [];
        private readonly Dictionary<Type, IDataModelDeserializable> _dataModelInstancesByType = [];

        /// <summary>
        /// This is the audit source stamped into every create, modify and delete.
        /// </summary>
        private const string AuditSource = "oblador-app";

        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        public string DatabaseName => _databaseConfiguration.Name;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataManager"/> class.
        /// </summary>
        /// <param name="databaseConfiguration">The database configuration.</param>
        /// <param name="collectionChangedEventHandler">The collection changed event handler.</param>
        /// <param name="softDeletedMetaIdsProvider">The soft-deleted meta ids provider.</param>
        /// <param name="loggerFactory">The logger factory.</param>
        internal DataManager(
          DatabaseConfiguration databaseConfiguration,
          EventHandler<CollectionChangedEventArgs>? collectionChangedEventHandler,
          ISoftDeletedMetaIdsProvider softDeletedMetaIdsProvider,
          ILoggerFactory? loggerFactory = null)
        {
            ArgumentNullException.ThrowIfNull(databaseConfiguration);

            _databaseConfiguration = databaseConfiguration;
            _collectionChangedEventHandler = collectionChangedEventHandler;
            _softDeletedMetaIdsProvider = softDeletedMetaIdsProvider;
            _logger = loggerFactory?.CreateLogger<DataManager>();

            // Databases are created in the platform default directory. Construction fails at once
            // if no directory resolver is registered.
            var defaultDirectoryResolver = Couchbase.Lite.DI.Service.GetInstance<Couchbase.Lite.DI.IDefaultDirectoryResolver>();
            ArgumentNullException.ThrowIfNull(defaultDirectoryResolver);
            _couchbaseLiteDatabaseConfiguration = new Couchbase.Lite.DatabaseConfiguration()
            {
                Directory = defaultDirectoryResolver.DefaultDirectory()
            };
        }

        /// <summary>
        /// Initializes the instance of <see cref="DataManager"/>
        /// </summary>
        internal void Initialize()
        {
            EnsureConfigurationValid(_databaseConfiguration);
            // Calling Initialize again while the database is open only re-validates the
            // configuration.
            if (_database is null)
            {
                CreateDatabase(initialize: true);
            }
        }

        private void CreateDatabase(bool initialize)
        {
            _logger?.LogCreatingDatabase(DatabaseName, _couchbaseLiteDatabaseConfiguration.Directory);
            _database = new Database(DatabaseName, _couchbaseLiteDatabaseConfiguration);
            _logger?.LogCreatedDatabase(DatabaseName, _couchbaseLiteDatabaseConfiguration.Directory);

            // The entity must be registered before its collection, because AddCollection refuses a
            // type that has no template or metadata. With initialize false, the earlier
            // registrations are kept and only the database, collections and listeners are rebuilt.
            foreach (var e in _databaseConfiguration.Entities)
            {
                if (initialize)
                {
                    AddEntity(e);
                }

                AddCollection(e);
            }

            if (initialize)
            {
                foreach (string e in _databaseConfiguration.DeserializableDataModelTypes)
                {
                    AddDeserializableDataModel(e);
                }
            }
        }

        private void EnsureConfigurationValid(DatabaseConfiguration config)
        {
            ArgumentNullException.ThrowIfNull(config);
            ArgumentException.ThrowIfNullOrEmpty(config.Name);
            config.Entities.ThrowIfEmpty();

            foreach (var entity in config.Entities)
            {
                ArgumentException.ThrowIfNullOrEmpty(entity.Name);
                ArgumentException.ThrowIfNullOrEmpty(entity.Scope);
                ArgumentException.ThrowIfNullOrEmpty(entity.EntityTypeString);
                ArgumentNullException.ThrowIfNull(entity.EntityType);

                foreach (var index in entity.Indexes)
                {
                    ArgumentException.ThrowIfNullOrEmpty(index.Name);
                    index.PropertyNames.ThrowIfEmpty();
                }
            }
        }

        private void AddEntity(DatabaseEntity databaseEntity)
        {
            if (_database is null)
            {
                throw new ArgumentException($"Initialize the database before adding an entity.");
            }

            // Each entity type may appear only once in the configuration, because of the
            // type-keyed dictionaries.
            if (_dataEntityInstancesByType.ContainsKey(databaseEntity.EntityType))
            {
                throw new CbLiteException($"Invalid database configuration: duplicate entity type: {databaseEntity.EntityType.Name} for collection: {databaseEntity.Name}.");
            }

            // Configured types need a public parameterless constructor. One instance per type is
            // kept as a template and reused for every deserialization.
            var templateClassInstance = Activator.CreateInstance(databaseEntity.EntityType);

            if (templateClassInstance is null)
            {
                throw new CbLiteException($"Activator could not instantiate a {databaseEntity.EntityType.FullName}.");
            }

            if (templateClassInstance is not IDataEntityReadOnly dataEntityInstance)
            {
                throw new CbLiteException($"The configured entity type: {databaseEntity.EntityType.FullName} did not implement {nameof(IDataEntityReadOnly)}.");
            }

            _dataEntityInstancesByType.Add(databaseEntity.EntityType, dataEntityInstance);
            _collectionMetadataByDataEntityType.Add(databaseEntity.EntityType, new CollectionMetadata(databaseEntity.Name, databaseEntity.Scope, databaseEntity.PurgeSoftDeletedData));
        }

        private void AddCollection(DatabaseEntity databaseEntity)
        {
            if (_database is null)
            {
                throw new CbLiteException("Initialize the database before adding a collection.");
            }

            // Collections may only be added for types already registered by AddEntity.
            if (!_dataEntityInstancesByType.ContainsKey(databaseEntity.EntityType) || !_collectionMetadataByDataEntityType.ContainsKey(databaseEntity.EntityType))
            {
                throw new CbLiteException("Add the database entity before adding its collection.");
            }

            // Couchbase Lite returns the existing collection if one with this name and scope
            // already exists, so reopening an existing database does not fail here.
            Collection collection = _database.CreateCollection(databaseEntity.Name, databaseEntity.Scope);

            // Listeners and indexes are added only the first time a collection is seen, so a
            // collection shared by two entries gets a single listener.
            if (!_listenerTokensByCollection.ContainsKey(collection))
            {
                _listenerTokensByCollection.Add(collection, collection.AddChangeListener(_collectionChangedEventHandler));

                if (databaseEntity.Indexes is not null)
                {
                    foreach (var index in databaseEntity.Indexes)
                    {
                        // Each listed property becomes one key of a single composite value index,
                        // in the listed order. For example, ["lastName", "firstName"] gives one
                        // index with two keys.
                        var valueIndexItems = index.PropertyNames.Select((propertyName, num) =>
                        {
                            return ValueIndexItem.Expression(Expression.Property(propertyName));
                        });

                        collection.CreateIndex(index.Name, IndexBuilder.ValueIndex([.. valueIndexItems]));
                    }
                }
            }
        }

        private void AddDeserializableDataModel(string deserializableDataModelTypeString)
        {
            if (_database is null)
            {
                throw new ArgumentNullException(nameof(deserializableDataModelTypeString), $"Initialize the database before adding an deserializable data model type.");
            }

            // Type.GetType needs an assembly-qualified name for types outside the calling assembly
            // and the core library. Otherwise it returns null and the exception below is thrown.
            var dataModelType = Type.GetType(deserializableDataModelTypeString);

            if (dataModelType is null)
            {
                throw new CbLiteException("Could not parse type: " + deserializableDataModelTypeString);
            }

            if (_dataModelInstancesByType.ContainsKey(dataModelType))
            {
                throw new CbLiteException($"Invalid database configuration: duplicate deserializable data model type: {deserializableDataModelTypeString}.");
            }

            // Data model types follow the same template rule: a parameterless constructor and one
            // shared instance per type.
            var templateClassInstance = Activator.CreateInstance(dataModelType);

            if (templateClassInstance is null)
            {
                throw new CbLiteException($"Activator could not instantiate a {deserializableDataModelTypeString}.");
            }

            if (templateClassInstance is not IDataModelDeserializable dataModelInstance)
            {
                throw new CbLiteException($"The configured deserializable data model type: {deserializableDataModelTypeString} did not implement {nameof(IDataModelDeserializable)}.");
            }

            _dataModelInstancesByType.Add(dataModelType, dataModelInstance);
        }

        /// <summary>
        /// Closes the database and releases all associated records.
        /// </summary>
        public void Dispose()
        {
            DisposeDatabase(clearAll: true);
        }

        /// <summary>
        /// Closes the database to important handles and memory, and optionally clears the collections added from the configuration and tracked entity types.
        /// </summary>
        /// <param name="clearAll">Whether to clear the collections added from the configuration and tracked entity types.</param>
        private void DisposeDatabase(bool clearAll)
        {
            // Removes all listeners.
            // See documentation at:
            // https://docs.couchbase.com/couchbase-lite/current/csharp/database.html#listening-for-changes
            foreach (var key in _listenerTokensByCollection.Keys)
            {
                // Listeners are removed before the database is closed. The dictionary is cleared
                // only after the loop, because changing it while iterating would throw.
                key.RemoveChangeListener(_listenerTokensByCollection[key]);
            }

            _listenerTokensByCollection.Clear();

            // When clearAll is false, the type registrations are kept so that
            // CreateDatabase(initialize: false) can reuse them.
            if (clearAll)
            {
                _dataEntityInstancesByType.Clear();
                _collectionMetadataByDataEntityType.Clear();
                _dataModelInstancesByType.Clear();
            }

            _logger?.LogClosingDatabase(DatabaseName, _couchbaseLiteDatabaseConfiguration.Directory);
            _database?.Close();
            _logger?.LogClosedDatabase(DatabaseName, _couchbaseLiteDatabaseConfiguration.Directory);

            // Once this is null, GetCollection(name, scope) returns null, and Initialize would
            // create the database again.
            _database = null;
        }

        /// <summary>
        /// Gets the <see cref="CollectionMetadata"/> for the specified type T.
        /// </summary>
        /// <typeparam name="T">The type of the data entity.</typeparam>
        /// <returns>A CollectionMetadata object.</returns>
        /// <exception cref="CbLiteException">Thrown when no CollectionMetadata exists for the specified type T.</exception>
        public CollectionMetadata GetCollectionMetadata<TDataEntity>() where TDataEntity : IDataEntityReadOnly
        {
            if (!_collectionMetadataByDataEntityType.TryGetValue(typeof(TDataEntity), out CollectionMetadata? collectionConfiguration))
            {
                throw new CbLiteException($"No {nameof(CollectionMetadata)} exists for type: {typeof(TDataEntity).ToFullName()} - did you forget to add it to the {nameof(_collectionMetadataByDataEntityType)} dictionary?");
            }

            return collectionConfiguration;
        }

        /// <summary>
        /// Gets the <see cref="CollectionMetadata"/> for the type of the given entity. The argument
        /// is never read; it lets a dynamic call infer TDataEntity from the runtime type.
        /// </summary>
        public CollectionMetadata GetCollectionMetadata<TDataEntity>(TDataEntity dataEntity) where TDataEntity : IDataEntityReadOnly
            => GetCollectionMetadata<TDataEntity>();

        /// <summary>
        /// Gets the template instance registered for TDataEntity.
        /// </summary>
        /// <exception cref="CbLiteException">Thrown when TDataEntity is not configured.</exception>
        public IDataEntityReadOnly GetDataEntity<TDataEntity>()
        {
            if (!_dataEntityInstancesByType.TryGetValue(typeof(TDataEntity), out IDataEntityReadOnly? dataEntity))
            {
                throw new CbLiteException($"Could not get type: {typeof(TDataEntity).ToFullName()}.");
            }

            return dataEntity;
        }

        /// <summary>
        /// Gets the data entity instance based on the provided name and scope, along with the collection metadata.
        /// </summary>
        /// <param name="name">The name of the data entity.</param>
        /// <param name="scope">The scope of the data entity.</param>
        /// <param name="collectionMetadata">The collection metadata.</param>
        /// <returns>The data entity instance.</returns>
        /// <exception cref="CbLiteException">Thrown when no data entity is found for the specified collection.</exception>
        public IDataEntityReadOnly GetDataEntity(string name, string scope, out CollectionMetadata collectionMetadata)
        {
            // A collection is identified by the pair of name and scope. This is a linear scan, and
            // the first matching registration wins.
            foreach (KeyValuePair<Type, CollectionMetadata> configByType in _collectionMetadataByDataEntityType)
            {
                if (configByType.Value.Name == name && configByType.Value.Scope == scope)
                {
                    collectionMetadata = configByType.Value;

                    if (!_dataEntityInstancesByType.TryGetValue(configByType.Key, out IDataEntityReadOnly? entity))
                    {
                        throw new CbLiteException($"Unexpected scenario: collection {scope}.{name} was found but no data entity instance was found.");
                    }

                    return entity;
                }
            }

            throw new CbLiteException($"Found no data entity for collection: {name}.{scope}.");
        }

        /// <summary>
        /// Gets the collection for the specified type T.
        /// </summary>
        /// <typeparam name="TDataEntity">The type of data entity.</typeparam>
        /// <param name="collectionMetadata">The collection metadata.</param>
        /// <returns>The collection.</returns>
        /// <exception cref="CbLiteException">Thrown when no collection is found for the specified type.</exception>
        public Collection GetCollection<TDataEntity>(out CollectionMetadata collectionMetadata) where TDataEntity : IDataEntityReadOnly
        {
            collectionMetadata = GetCollectionMetadata<TDataEntity>();
            // Returns null when the database is closed or the collection does not exist, and this
            // is turned into an exception.
            Collection? collection = GetCollection(collectionMetadata.Name, collectionMetadata.Scope);

            if (collection is null)
            {
                throw new CbLiteException($"No {nameof(Collection)} exists for type: {typeof(TDataEntity).ToFullName()} - did you forget to add it to the {nameof(DatabaseConfiguration)}?");
            }

            return collection;
        }

        private Collection GetCollection<TDataEntity>(TDataEntity dataEntity) where TDataEntity : IDataEntityReadOnly
        {
            // The argument is never read. It exists only so that a dynamic call can infer
            // TDataEntity from the runtime type of the object passed in.
            return GetCollection<TDataEntity>(out _);
        }

        /// <summary>
        /// Retrieves a collection from the database based on the specified name and scope.
        /// </summary>
        /// <param name="name">The name of the collection.</param>
        /// <param name="scope">The scope of the collection.</param>
        /// <returns>The collection if found; otherwise, null.</returns>
        public Collection? GetCollection(string name, string scope)
        {
            Collection? collection = _database?.GetCollection(name, scope);

            return collection;
        }

        internal Collection GetCollection<TDataEntityReadOnly>(out CollectionMetadata dataEntityMetaData, out TDataEntityReadOnly dataEntity) where TDataEntityReadOnly : IDataEntityReadOnly
        {
            Collection collection = GetCollection<TDataEntityReadOnly>(out dataEntityMetaData);

            if (!_dataEntityInstancesByType.TryGetValue(typeof(TDataEntityReadOnly), out IDataEntityReadOnly? de))
            {
                throw new CbLiteException($"Could not get type: {typeof(TDataEntityReadOnly).ToFullName()}.");
            }

            // The stored template was built from this exact type, so this check fails only if the
            // dictionaries have been changed elsewhere.
            if (de is not TDataEntityReadOnly)
            {
                throw new CbLiteException($"Expected a {typeof(TDataEntityReadOnly).ToFullName()} but got a {de.GetType().ToFullName()}.");
            }

            dataEntity = (TDataEntityReadOnly)de;

            return collection;
        }

        private TDataSerializable GetTemplate<TDataSerializable>() where TDataSerializable : IDataModelDeserializable
        {
            if (!_dataModelInstancesByType.TryGetValue(typeof(TDataSerializable), out IDataModelDeserializable? serializable))
            {
                throw new CbLiteException($"Could not get type: {typeof(TDataSerializable).ToFullName()} - did you add it to the configuration?");
            }
            else
            {
                // The cast cannot fail, because each template was created from the very type it is
                // keyed by.
                return (TDataSerializable)serializable;
            }
        }

        /// <summary>
        /// Saves the data entity to the specified collection.
        /// </summary>
        /// <typeparam name="TDataEntityReadWrite">The type of the data entity.</typeparam>
        /// <param name="dataEntity">The data entity to save.</param>
        /// <returns>The meta ID of the saved data entity.</returns>
        public string Save<TDataEntityReadWrite>(TDataEntityReadWrite dataEntity) where TDataEntityReadWrite : IDataEntityReadWrite
        {
            var collection = GetCollection<TDataEntityReadWrite>(out _);

            var metaId = SaveSingle(dataEntity, collection);

            // An update must come back with the same id. A null MetaId means an insert, which may
            // return any id.
            if (!string.IsNullOrEmpty(dataEntity.MetaId) && dataEntity.MetaId != metaId)
            {
                throw new CbLiteException("Unexpected scenario: updating the data entity returned a different meta id.  Expected: " + dataEntity.MetaId + " Actual: " + metaId);
            }

            return metaId;
        }

        private string SaveSingle<TDataEntityReadWrite>(TDataEntityReadWrite dataEntity, Collection collection) where TDataEntityReadWrite : IDataEntityReadWrite
        {
            string? metaIdIn = null;
            // An empty MetaId counts as a new record, just like null, so a new document is
            // created.
            bool isEditingExisting = !string.IsNullOrEmpty(dataEntity.MetaId);

            if (isEditingExisting)
            {
                metaIdIn = dataEntity.MetaId;
                // On an update only the modified stamps are set. The created stamps survive only
                // if Serialize writes back the values the entity already carries.
                dataEntity.modifiedBy = AuditSource;
                dataEntity.modifiedOn = DateTime.UtcNow;
            }
            else
            {
                dataEntity.createdBy = AuditSource;
                dataEntity.createdOn = DateTime.UtcNow;
            }

            IDictionary<string, object?> valuesByPropertyName = dataEntity.Serialize();
            // A null id makes Couchbase Lite generate a new document id. A given id replaces that
            // document's whole body with the freshly serialized values, so any property that
            // Serialize leaves out is dropped.
            using var doc = new MutableDocument(metaIdIn, valuesByPropertyName);

            // With last-write-wins, a concurrent revision is overwritten instead of kept. A false
            // result is still treated as a conflict.
            bool succeeded = collection.Save(doc, ConcurrencyControl.LastWriteWins);
            if (!succeeded)
            {
                throw new CbLiteException("Could not save the TDataEntityReadWrite due to a conflict.");
            }

            return doc.Id;
        }

        /// <summary>
        /// Saves a batch of data entities to their collections.
        /// </summary>
        /// <typeparam name="TDataEntityReadWrite">The type of data entity.</typeparam>
        /// <param name="dataEntities">The data entities to be saved.</param>
        /// <returns>The meta IDs of the saved data entities.</returns>
        public string[] SaveBatch<TDataEntityReadWrite>(params TDataEntityReadWrite[] dataEntities)
          where TDataEntityReadWrite : IDataEntityReadWrite
        {
            // Throws ArgumentNullException if the manager has not been initialized or has already
            // been disposed.
            ArgumentNullException.ThrowIfNull(_database);

            VerifyDataEntitiesBatch(throwIfMetaIdNullOrEmpty: false, dataEntities);

            var metaIds = new List<string>();

            // An empty batch returns early and never opens a database batch. It still needs a live
            // database, because of the check above.
            if (dataEntities.Length == 0)
            {
                return [.. metaIds];
            }

            // All saves run in one Couchbase Lite batch, so they are committed together rather
            // than one write at a time. The meta IDs are appended in input order, which
            // VerifyBatchResults relies on when it compares by position.
            _database.InBatch(() =>
            {
                // Declared dynamic so the calls below bind to each element's runtime type. A
                // base-typed array can then hold several entity types, and each element is saved
                // into its own type's collection. An element whose runtime type was never
                // configured throws from GetCollection and stops the whole batch.
                foreach (dynamic dataEntity in dataEntities)
                {
                    var collection = GetCollection(dataEntity);
                    var metaId = SaveSingle(dataEntity, collection);

                    metaIds.Add(metaId);
                }
            });

            var metaIdsOut = metaIds.ToArray();

            VerifyBatchResults(metaIdsOut, dataEntities);

            return metaIdsOut;
        }

        private void VerifyDataEntitiesBatch<TDataEntityReadWrite>(bool throwIfMetaIdNullOrEmpty, params TDataEntityReadWrite[] dataEntities) where TDataEntityReadWrite : IDataEntityReadWrite
        {
            ArgumentNullException.ThrowIfNull(dataEntities);

            foreach (var dataEntity in dataEntities)
            {
                VerifyDataEntity(throwIfMetaIdNullOrEmpty, dataEntity);
            }
        }

        private void VerifyDataEntity<TDataEntityReadWrite>(bool throwIfMetaIdNullOrEmpty, TDataEntityReadWrite dataEntity) where TDataEntityReadWrite : IDataEntityReadWrite
        {
            ArgumentNullException.ThrowIfNull(dataEntity);

            if (throwIfMetaIdNullOrEmpty)
            {
                ArgumentException.ThrowIfNullOrEmpty(dataEntity.MetaId);
            }
        }

        /// <summary>
        /// Soft-deletes a data entity.
        /// </summary>
        /// <typeparam name="TDataEntityReadWrite">The type of data entity.</typeparam>
        /// <param name="dataEntity">The data entity to delete.</param>
        /// <returns>The meta ID of the deleted data entity.</returns>
        public string Delete<TDataEntityReadWrite>(TDataEntityReadWrite dataEntity)
          where TDataEntityReadWrite : IDataEntityReadWrite
        {
            // A soft delete rewrites an existing document, so a MetaId is required. Without one,
            // the save would insert a new document.
            VerifyDataEntity(throwIfMetaIdNullOrEmpty: true, dataEntity);

            // The record is not removed here. It is saved again with deletion stamps and stays in
            // the collection until it is purged.
            dataEntity.deletedBy = AuditSource;
            dataEntity.deletedOn = DateTime.UtcNow;
            dataEntity.modifiedBy = AuditSource;
            dataEntity.modifiedOn = dataEntity.deletedOn;

            // Save takes the update path because MetaId is set, so the id that comes back must
            // match. A different id means a new document was written.
            var metaId = Save(dataEntity);
            if (string.IsNullOrEmpty(metaId) || metaId != dataEntity.MetaId)
            {
                throw new CbLiteException("Unexpected scenario: got a different metaId after soft deletion.");
            }

            return metaId;
        }

        /// <summary>
        /// Soft-deletes a batch of data entities.
        /// </summary>
        /// <typeparam name="TDataEntityReadWrite">The type of the data entities.</typeparam>
        /// <param name="dataEntities">The data entities to be deleted.</param>
        /// <returns>The meta IDs of the deleted data entities.</returns>
        public string[] DeleteBatch<TDataEntityReadWrite>(params TDataEntityReadWrite[] dataEntities)
          where TDataEntityReadWrite : IDataEntityReadWrite
        {
            ArgumentNullException.ThrowIfNull(_database);

            VerifyDataEntitiesBatch(throwIfMetaIdNullOrEmpty: true, dataEntities);

            foreach (var dataEntity in dataEntities)
            {
                dataEntity.deletedBy = AuditSource;
                dataEntity.deletedOn = DateTime.UtcNow;
                dataEntity.modifiedBy = AuditSource;
                dataEntity.modifiedOn = dataEntity.deletedOn;
            }

            var metaIds = SaveBatch(dataEntities);

            VerifyBatchResults(metaIds, dataEntities);

            return metaIds;
        }

        /// <summary>
        /// Deserializes data model from the query.
        /// </summary>
        /// <typeparam name="TDataSerializable">The type to deserialize into.</typeparam>
        /// <param name="result">The query result.</param>
        /// <returns>The deserialized <typeparamref name="TDataSerializable"/> instance.</returns>
        public TDataSerializable DeserializeDataModel<TDataSerializable>(Result result)
          where TDataSerializable : class, IDataModelDeserializable
        {
            ArgumentNullException.ThrowIfNull(result);

            var data = GetTemplate<TDataSerializable>();

            // The manager passes itself in so that a model can deserialize the entities nested in
            // the same result through the registered templates.
            if (data.Deserialize(result, dataEntityDeserializer: this) is not TDataSerializable model)
            {
                throw new CbLiteException("Failed to parse data serializable: " + typeof(TDataSerializable).ToFullName() + ".");
            }

            return model;
        }

        /// <summary>
        /// Deserializes a data entity from the query result.
        /// </summary>
        /// <typeparam name="TDataEntityReadOnly">The type to deserialize into.</typeparam>
        /// <param name="result">The query result.</param>
        /// <returns>The deserialized <typeparamref name="TDataEntityReadOnly"/> instance.</returns>
        public TDataEntityReadOnly? DeserializeDataEntity<TDataEntityReadOnly>(Result result) where TDataEntityReadOnly : class, IDataEntityReadOnly
        {
            ArgumentNullException.ThrowIfNull(result);

            GetCollection<TDataEntityReadOnly>(out var collectionMetadata, out var dataEntity);

            // https://docs.couchbase.com/couchbase-lite/current/csharp/query-n1ql-querybuilder.html#result-object
            var dict = result.GetDictionary(collectionMetadata.Name);
            if (dataEntity.Deserialize(dict) is not TDataEntityReadOnly dataEntityOut)
            {
                // A failed entity parse returns null, while DeserializeDataModel throws in the
                // same case.
                return null;
            }

            // The meta fields are read from the aliases in the collection metadata, so the query
            // must select them under exactly those names.
            dataEntityOut.MetaId = result.GetString(collectionMetadata.IdAlias);
            dataEntityOut.MetaExpiration = result.GetMetaExpiration(collectionMetadata.ExpirationAlias);
            dataEntityOut.MetaSequence = result.GetDataEntityLong(collectionMetadata.SequenceAlias);
            dataEntityOut.MetaIsDeleted = result.GetDataEntityBoolean(collectionMetadata.IsDeletedAlias);
            dataEntityOut.MetaRevisionId = result.GetDataEntityString(collectionMetadata.RevisionIdAlias);

            return dataEntityOut;
        }

        /// <summary>
        /// Deserializes a data entity from the query result. The entity argument is never read; it
        /// lets a dynamic call infer TDataEntityReadOnly from the runtime type.
        /// </summary>
        public TDataEntityReadOnly? DeserializeDataEntity<TDataEntityReadOnly>(Result result, TDataEntityReadOnly dataEntity) where TDataEntityReadOnly : class, IDataEntityReadOnly
            => DeserializeDataEntity<TDataEntityReadOnly>(result);

        /// <summary>
        /// Reads the exists column of the collection of TDataEntityReadOnly from the query result.
        /// </summary>
        public bool DeserializeDataEntityExists<TDataEntityReadOnly>(Result result) where TDataEntityReadOnly : class, IDataEntityReadOnly
            => result.GetBoolean(GetCollectionMetadata<TDataEntityReadOnly>().ExistsAlias);

        /// <summary>
        /// Purges documents from the collection based on the provided meta ids.
        /// </summary>
        /// <typeparam name="TDataEntityReadOnly">The type of data entity.</typeparam>
        /// <param name="dataEntities">The collection of data entities.</param>
        public void PurgeDocumentsFromCollection<TDataEntityReadOnly>(IEnumerable<TDataEntityReadOnly> dataEntities)
          where TDataEntityReadOnly : IDataEntityReadOnly
        {
            ArgumentNullException.ThrowIfNull(dataEntities);

            var collection = GetCollection<TDataEntityReadOnly>(out _);

            foreach (var dataEntity in dataEntities)
            {
                ArgumentNullException.ThrowIfNull(dataEntity);

                PurgeDocumentFromCollection(collection, dataEntity.MetaId);
            }
        }

        /// <summary>
        /// Purges soft-deleted documents from a collection based on the provided data entity.
        /// </summary>
        /// <typeparam name="TDataEntity">The type of data entity.</typeparam>
        /// <param name="dataEntity">The data entity used to retrieve the soft-deleted documents.</param>
        public void PurgeDocumentsFromCollection<TDataEntity>(TDataEntity dataEntity)
          where TDataEntity : IDataEntityReadOnly
        {
            // The provider decides which documents count as soft-deleted. An empty result skips
            // the collection lookup and the logging.
            var metaIds = _softDeletedMetaIdsProvider.GetSoftDeletedDocumentMetaIds(dataEntity);
            if (metaIds.Length != 0)
            {
                var collection = GetCollection<TDataEntity>(out var collectionMetadata);

                _logger?.LogPurgingDocuments(DatabaseName, metaIds.Length, collectionMetadata.Name, metaIds);

                foreach (var metaId in metaIds)
                {
                    PurgeDocumentFromCollection(collection, metaId);
                }

                _logger?.LogPurgedDocuments(DatabaseName, metaIds.Length, collectionMetadata.Name, metaIds);
            }
        }

        private void PurgeDocumentFromCollection(Collection collection, string metaId)
        {
            // A missing document is only logged, so purging an id that was already purged or never
            // existed does not throw.
            var doc = collection.GetDocument(metaId);
            if (doc is not null)
            {
                _logger?.LogPurgingDocument(DatabaseName, metaId, collection.FullName);

                // Purging removes the document completely, unlike the soft delete, which leaves
                // the document in place with deletion stamps.
                collection.Purge(doc);

                _logger?.LogPurgedDocument(DatabaseName, metaId, collection.FullName);
            }
            else
            {
                _logger?.LogDocumentToPurgeCouldNotBeFound(DatabaseName, metaId, collection.FullName);
            }
        }

        private void VerifyBatchResults<TDataEntityReadWrite>(string[] metaIds, params TDataEntityReadWrite[] dataEntities) where TDataEntityReadWrite : IDataEntityReadWrite
        {
            if (metaIds.Length != dataEntities.Length)
            {
                throw new CbLiteException($"Unexpected scenario: batch operation returned a different number of meta IDs.  Expected: {dataEntities.Length} Actual: {metaIds.Length}");
            }

            for (int i = 0; i < dataEntities.Length; i++)
            {
                // Entities that were updated must get their own id back. The position check holds
                // because SaveSingle never writes the new id into the entity.
                if (!string.IsNullOrEmpty(dataEntities[i].MetaId) && dataEntities[i].MetaId != metaIds[i])
                {
                    throw new CbLiteException("Unexpected scenario: updating the data entity returned a different meta id.  Expected: " + dataEntities[i].MetaId + " Actual: " + metaIds[i]);
                }

                // Entities that were inserted still have a null MetaId here, so their returned id
                // must be non-null.
                if (dataEntities[i].MetaId is null && metaIds[i] is null)
                {
                    throw new CbLiteException("Unexpected scenario: inserting the data entity returned a null meta id.");
                }
            }
        }
    }
}

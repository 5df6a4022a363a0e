/*
 * Holds the message templates passed to Microsoft.Extensions.Logging calls for Couchbase Lite SDK
 * logging setup, database lifecycle, replicator and channel-subscription changes, purges, queries
 * and disposal. Callers pair a template with arguments at the call site, and the arguments must
 * follow the template's placeholder order. The fields are static readonly rather than const, so
 * they cannot be used where a compile-time constant is required, such as an attribute argument or
 * a switch case label. Templates ending in "Template" match older names but have no guid, so one
 * replicator is identified only by its sync configuration id.
 */
namespace Extensions.CouchbaseLite.Extensions;

/// <summary>
/// Message templates for Microsoft.Extensions.Logging. Arguments fill placeholders by position, not
/// by name, so callers must pass them in the order each template lists them. Renaming a placeholder
/// changes the property name that structured sinks record, but not which argument it binds to.
/// </summary>
internal static class LoggingConstants
{
	// Standard message templates...
	public static readonly string LogCouchbaseLiteTelemetry = "LogCouchbaseLiteTelemetry - Level:{@level} Domain:{@domain} Message:{@message}";
    /// <summary>
    /// The doubled space before "(via" is part of the text and shows up in the output.
    /// </summary>
    public static readonly string CouchbaseLiteCustomLoggingInitialized = "initialized Couchbase.Lite.Enterprise SDK logging to CUSTOM logger with LogLevel: {@logLevel}  (via LogSinks.Custom)";
    /// <summary>
    /// Has no placeholders, so it takes no arguments.
    /// </summary>
    public static readonly string CouchbaseLiteCustomLoggingNotInitialized = "did not initialize Couchbase.Lite.Enterprise SDK logging to CUSTOM logger (via LogSinks.Custom)";
    /// <summary>
    /// Takes directory first and logLevel second, although the custom-logger template above has
    /// logLevel as its only argument. It also has the doubled space before "(via".
    /// </summary>
    public static readonly string CouchbaseLiteFileLoggingInitialized = "initialized Couchbase.Lite.Enterprise SDK logging to FILE logger with Directory: {@directory} and LogLevel: {@logLevel}  (via LogSinks.File)";
    public static readonly string CouchbaseLiteFileLoggingNotInitialized = "did not initialize Couchbase.Lite.Enterprise SDK logging to FILE logger (via LogSinks.File)";
	/// <summary>
	/// CreatingDatabase through ClosedDatabase each take databaseName then directoryPath, so one
	/// pair of arguments serves the whole create and close sequence.
	/// </summary>
	public static readonly string CreatingDatabase = "creating database {@databaseName} at {@directoryPath}";
	public static readonly string CreatedDatabase = "created database {@databaseName} at {@directoryPath}";
	public static readonly string ClosingDatabase = "closing database {@databaseName} at {@directoryPath}";
	public static readonly string ClosedDatabase = "closed database {@databaseName} at {@directoryPath}";
	/// <summary>
	/// Takes collectionName before syncConfigurationId, which reverses the id-first order of the
	/// replicator templates.
	/// </summary>
	public static readonly string CollectionAdded = "added collection {@collectionName} to {@syncConfigurationId}";
	/// <summary>
	/// Takes channel, then collectionName, then syncConfigurationId.
	/// </summary>
	public static readonly string ChannelAddedToCollection = "added channel {@channel} to the {@collectionName} collection for {@syncConfigurationId}";
    /// <summary>
    /// Takes syncConfigurationId, guid, collectionNames. The not-started variant below drops guid,
    /// so copying one argument list to the other shifts collectionNames into the guid slot.
    /// </summary>
    public static readonly string ReplicatorStarted = "started {@syncConfigurationId} replicator {@guid} with configuration: {@collectionNames}";
    /// <summary>
    /// This template takes syncConfigurationId first, then collectionNames. It has no guid, unlike
    /// the other replicator templates.
    /// </summary>
    public static readonly string ReplicatorNotStarted  = "did not start {@syncConfigurationId} replicator because no collection-subscriptions have yet been added to its configuration: {@collectionNames}";
	/// <summary>
	/// No separator comes before the status, so it prints straight after "changed"; pass
	/// syncConfigurationId, guid, replicatorStatus.
	/// </summary>
	public static readonly string ReplicatorStatusChanged = "{@syncConfigurationId} replicator {@guid} status changed {@replicatorStatus}";
    /// <summary>
    /// The four data source pause and resume templates each take only databaseName.
    /// </summary>
    public static readonly string DataSourcePausing = "data source {@databaseName} pausing";
    public static readonly string DataSourcePaused = "data source {@databaseName} paused";
    public static readonly string DataSourceResuming = "data source {@databaseName} resuming";
    public static readonly string DataSourceResumed = "data source {@databaseName} resumed";
	/// <summary>
	/// The count comes first here, ahead of databaseName and collectionName.
	/// </summary>
	public static readonly string CollectionChanged = "{@numDocuments} documents changed in database {@databaseName} collection {@collectionName}";
	/// <summary>
	/// The three channel-collection templates share the order channel, syncConfigurationId,
	/// collectionNames, so one argument list fits all three.
	/// </summary>
	public static readonly string AlreadySubscribedToChannel = "channel {@channel} already added to {@syncConfigurationId} replicator for collections: {@collectionNames}";
	public static readonly string AddingChannelCollections = "adding channel {@channel} to {@syncConfigurationId} replicator for collections: {@collectionNames}";
	public static readonly string AddedChannelCollections = "added channel {@channel} to {@syncConfigurationId} replicator for collections: {@collectionNames}";
    /// <summary>
    /// The stop and wait templates each take syncConfigurationId then guid.
    /// </summary>
    public static readonly string ReplicatorStopping = "{@syncConfigurationId} replicator {@guid} stopping";
    public static readonly string ReplicatorStopped = "{@syncConfigurationId} replicator {@guid} stopped";
	public static readonly string WaitingForReplicatorToStop = "waiting for {@syncConfigurationId} replicator {@guid} to stop";
    public static readonly string DoneWaitingForReplicatorToStop = "done waiting for {@syncConfigurationId} replicator {@guid} to stop";
	/// <summary>
	/// The text already says "ms", so durationMs must be given in milliseconds, not ticks or a
	/// TimeSpan.
	/// </summary>
	public static readonly string QueryCompletedTemplate = "query {@queryName} completed with {@count} results in {@durationMs} ms";
	/// <summary>
	/// This template takes count, then collectionName, then metaIds.
	/// </summary>
	public static readonly string PurgingDocuments = "purging {@count} meta ids from {@collectionName}: {@metaIds}";
	/// <summary>
	/// Uses the same count, collectionName, metaIds order as PurgingDocuments.
	/// </summary>
	public static readonly string PurgedDocuments = "purged {@count} meta ids from {@collectionName}: {@metaIds}";
	/// <summary>
	/// The single-document purge templates take metaId then collectionName.
	/// </summary>
	public static readonly string PurgingDocument = "purging {@metaId} from {@collectionName}";
	public static readonly string PurgedDocument = "purged {@metaId} from {@collectionName}";
	/// <summary>
	/// Takes only collectionName. The result template below adds count first and metaIds last.
	/// </summary>
	public static readonly string QueryingForSoftDeletedDocuments = "querying for soft-deleted {@collectionName} documents";
    public static readonly string QueriedForSoftDeletedDocuments = "found {@count} soft-deleted {@collectionName} documents: {@metaIds}";
    /// <summary>
    /// Takes metaId then collectionName, the same order as the single-document purge templates.
    /// </summary>
    public static readonly string DocumentToPurgeCouldNotBeFound = "could not find document-to-be-purged with id {@metaId} from {@collectionName}";
    // Templates of the data source and sync manager events; the extension methods put
    // DatabasePrefix in front of those that do not name the database.
    public static readonly string DatabasePrefix = "database {@databaseName}: ";
    /// <summary>
    /// Takes channel, collectionName, syncConfigurationId, the same order as
    /// ChannelAddedToCollection.
    /// </summary>
    public static readonly string ChannelRemovedFromCollection = "removed channel {@channel} from the {@collectionName} collection for {@syncConfigurationId}";
    /// <summary>
    /// Unlike ReplicatorStarted, the starting and started templates here take
    /// replicatorConfiguration instead of collectionNames as their second argument, and no guid.
    /// </summary>
    public static readonly string ReplicatorStartingTemplate = "starting {@syncConfigurationId} replicator with configuration: {@replicatorConfiguration}";
    public static readonly string ReplicatorStartedTemplate = "started {@syncConfigurationId} replicator with configuration: {@replicatorConfiguration}";
    /// <summary>
    /// These replicator templates take syncConfigurationId first. Only the status template adds a
    /// second argument, replicatorStatus.
    /// </summary>
    public static readonly string ReplicatorStatusChangedTemplate = "{@syncConfigurationId} replicator status changed {@replicatorStatus}";
    public static readonly string ReplicatorStoppingTemplate = "{@syncConfigurationId} replicator stopping";
    public static readonly string ReplicatorStoppedTemplate = "{@syncConfigurationId} replicator stopped";
    public static readonly string WaitingForReplicatorToStopTemplate = "waiting for {@syncConfigurationId} replicator to stop";
    public static readonly string DoneWaitingForReplicatorToStopTemplate = "done waiting for {@syncConfigurationId} replicator to stop";
    /// <summary>
    /// Only the logging-in template takes a second argument, syncChannelConfigurations. The other
    /// three take just databaseName.
    /// </summary>
    public static readonly string DataSourceLoggingIn = "data source {@databaseName} logging in for: {@syncChannelConfigurations}";
    public static readonly string DataSourceLoggedIn = "data source {@databaseName} logged in";
    public static readonly string DataSourceLoggingOut = "data source {@databaseName} logging out";
    public static readonly string DataSourceLoggedOut = "data source {@databaseName} logged out";
    /// <summary>
    /// Found and removed take syncConfigurationId then replicatorConfiguration. The not-found
    /// template takes only the id.
    /// </summary>
    public static readonly string FoundSyncService = "found sync service {@syncConfigurationId} with configuration: {@replicatorConfiguration}";
    public static readonly string DidNotFindSyncService = "did not find sync service {@syncConfigurationId}";
    public static readonly string RemovedSyncService = "removed sync service {@syncConfigurationId} with configuration: {@replicatorConfiguration}";
    /// <summary>
    /// The removing and did-not-remove templates take channel, syncConfigurationId,
    /// collectionNames.
    /// </summary>
    public static readonly string RemovingChannelCollections = "removing channel {@channel} from {@syncConfigurationId} replicator for collections: {@collectionNames}";
    /// <summary>
    /// This template and RemovedChannelCollections add replicatorConfiguration as a fourth argument
    /// after collectionNames, so it goes last.
    /// </summary>
    public static readonly string AddedChannelCollectionsWithConfiguration = "added channel {@channel} to {@syncConfigurationId} replicator for collections: {@collectionNames} configuration: {@replicatorConfiguration}";
    public static readonly string RemovedChannelCollections = "removed channel {@channel} from {@syncConfigurationId} replicator for collections: {@collectionNames} configuration: {@replicatorConfiguration}";
    public static readonly string DidNotRemoveChannelCollections = "did not remove channel {@channel} from {@syncConfigurationId} replicator for collections: {@collectionNames}";
    /// <summary>
    /// Both one-shot templates put syncConfigurationId before channel, which reverses the
    /// channel-first order of the channel-collection templates above.
    /// </summary>
    public static readonly string OneShotSyncServiceDisposedAndRemoved = "one-shot {@syncConfigurationId} replicator stopped, disposed and removed: channel {@channel} collections: {@collectionNames}";
    public static readonly string OneShotSyncServiceCancelledDisposedAndRemoved = "one-shot {@syncConfigurationId} replicator cancelled, disposed and removed: channel {@channel} collections: {@collectionNames}";
    /// <summary>
    /// Disposing and Disposed take fullName then context.
    /// </summary>
    public static readonly string Disposing = "disposing {@fullName} for {@context}";
    public static readonly string Disposed = "disposed {@fullName} for {@context}";
}

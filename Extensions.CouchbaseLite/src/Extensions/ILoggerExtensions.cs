/*
 * Turns each data-source event into one structured log entry: every helper picks a level, a
 * message template from LoggingConstants and an argument list, and most pass the template through
 * Db so it gets the database prefix. Callers only supply values; the level and wording are decided
 * here. Template placeholders bind to arguments by position, not by name, so the order of the
 * arguments in each call ties a value to its placeholder. That order does not always follow the
 * parameter order.
 */
using Couchbase.Lite.Sync;
using Microsoft.Extensions.Logging;
using CbLogDomain = Couchbase.Lite.Logging.LogDomain;
using CbLogLevel = Couchbase.Lite.Logging.LogLevel;

namespace Extensions.CouchbaseLite.Extensions;

/// <summary>
/// Each helper passes a fixed template from LoggingConstants plus its arguments, in the order the
/// template lists them. Internal, so they never clash with the app's helpers of the same names.
/// </summary>
internal static class ILoggerExtensions
{
    /// <summary>
    /// Concatenates DatabasePrefix in front of a template, and the result is formatted as one
    /// template. Every helper that uses Db passes databaseName as its first argument, so a
    /// placeholder at the start of the prefix would take that value.
    /// </summary>
    private static string Db(string template) => LoggingConstants.DatabasePrefix + template;

    #region Couchbase Lite logging

    /// <summary>
    /// Maps the couchbase lite level onto the logger's: Debug to Trace, Verbose to Debug, Info to
    /// Information.
    /// </summary>
    public static void LogCouchbaseLiteTelemetry(this ILogger logger, CbLogLevel level, CbLogDomain domain, string message)
    {
        // The two finest couchbase lite levels each move one step down; for example, a Verbose
        // message appears only when the logger has Debug enabled. Any value outside the five
        // listed falls to None, which the logging framework reserves for writing nothing.
        var logLevel = level switch
        {
            CbLogLevel.Debug => LogLevel.Trace,
            CbLogLevel.Verbose => LogLevel.Debug,
            CbLogLevel.Info => LogLevel.Information,
            CbLogLevel.Warning => LogLevel.Warning,
            CbLogLevel.Error => LogLevel.Error,
            _ => LogLevel.None
        };

        // Uses the raw template without the database prefix and passes the couchbase lite level,
        // the domain and the message as the three arguments. The original level therefore still
        // shows in the text after the mapping above.
        logger.Log(logLevel, LoggingConstants.LogCouchbaseLiteTelemetry, level, domain, message);
    }

    /// <summary>
    /// logLevel is the couchbase lite enum, so the entry shows its own name, such as Warning, not a
    /// mapped logger level.
    /// </summary>
    public static void LogCouchbaseLiteCustomLoggingInitialized(this ILogger logger, string databaseName, CbLogLevel logLevel)
    {
        logger.LogInformation(Db(LoggingConstants.CouchbaseLiteCustomLoggingInitialized), databaseName, logLevel);
    }

    public static void LogCouchbaseLiteCustomLoggingNotInitialized(this ILogger logger, string databaseName)
    {
        logger.LogInformation(Db(LoggingConstants.CouchbaseLiteCustomLoggingNotInitialized), databaseName);
    }

    /// <summary>
    /// The logging formatter writes a null directory as (null).
    /// </summary>
    public static void LogCouchbaseLiteFileLoggingInitialized(this ILogger logger, string databaseName, string? directory, CbLogLevel logLevel)
    {
        logger.LogInformation(Db(LoggingConstants.CouchbaseLiteFileLoggingInitialized), databaseName, directory, logLevel);
    }

    public static void LogCouchbaseLiteFileLoggingNotInitialized(this ILogger logger, string databaseName)
    {
        logger.LogInformation(Db(LoggingConstants.CouchbaseLiteFileLoggingNotInitialized), databaseName);
    }

    #endregion

    #region Database and collections

    /// <summary>
    /// The database lifecycle helpers pass their templates without Db, so their text has no
    /// database prefix; databaseName and directoryPath fill the first two placeholders.
    /// </summary>
    public static void LogCreatingDatabase(this ILogger logger, string databaseName, string? directoryPath)
    {
        logger.LogInformation(LoggingConstants.CreatingDatabase, databaseName, directoryPath);
    }

    public static void LogCreatedDatabase(this ILogger logger, string databaseName, string? directoryPath)
    {
        logger.LogInformation(LoggingConstants.CreatedDatabase, databaseName, directoryPath);
    }

    public static void LogClosingDatabase(this ILogger logger, string databaseName, string? directoryPath)
    {
        logger.LogInformation(LoggingConstants.ClosingDatabase, databaseName, directoryPath);
    }

    public static void LogClosedDatabase(this ILogger logger, string databaseName, string? directoryPath)
    {
        logger.LogInformation(LoggingConstants.ClosedDatabase, databaseName, directoryPath);
    }

    public static void LogCollectionChanged(this ILogger logger, string databaseName, int numDocuments, string collectionName)
    {
        // The arguments go in as count, database name, collection name, not in parameter order.
        // For example, ("main", 3, "brands") fills the placeholders with 3, main, brands.
        logger.LogDebug(LoggingConstants.CollectionChanged, numDocuments, databaseName, collectionName);
    }

    /// <summary>
    /// durationMs is already an int, so this helper does no time conversion of its own.
    /// </summary>
    public static void LogQueryCompleted(this ILogger logger, string databaseName, string queryName, int count, int durationMs)
    {
        logger.LogDebug(Db(LoggingConstants.QueryCompletedTemplate), databaseName, queryName, count, durationMs);
    }

    public static void LogDisposing<T>(this ILogger logger, T disposable, string? context = null)
        where T : IDisposable
    {
        // The logged name comes from typeof(T), the type argument at the call site, not from the
        // runtime type of disposable. A variable typed as IDisposable therefore logs
        // System.IDisposable.
        logger.LogTrace(LoggingConstants.Disposing, typeof(T).ToFullName(), context);
    }

    /// <summary>
    /// Uses the same type name and context as LogDisposing, so the two entries of one disposal can
    /// be matched.
    /// </summary>
    public static void LogDisposed<T>(this ILogger logger, T disposable, string? context = null)
        where T : IDisposable
    {
        logger.LogTrace(LoggingConstants.Disposed, typeof(T).ToFullName(), context);
    }

    #endregion

    #region Purging

    public static void LogQueryingForSoftDeletedDocuments(this ILogger logger, string databaseName, string collectionName)
    {
        logger.LogDebug(Db(LoggingConstants.QueryingForSoftDeletedDocuments), databaseName, collectionName);
    }

    public static void LogQueriedForSoftDeletedDocuments(this ILogger logger, string databaseName, int count, string collectionName, string[] metaIds)
    {
        // metaIds is passed as an array, and the logging formatter writes an enumerable argument
        // as its items separated by commas. Every id appears in the message, so a large batch
        // makes a long entry.
        logger.LogDebug(Db(LoggingConstants.QueriedForSoftDeletedDocuments), databaseName, count, collectionName, metaIds);
    }

    public static void LogPurgingDocuments(this ILogger logger, string databaseName, int count, string collectionName, string[] metaIds)
    {
        // A purge batch logs at Information, while each single document in it logs at Debug. With
        // Information as the minimum level, only the batch entries with their counts and ids
        // appear.
        logger.LogInformation(Db(LoggingConstants.PurgingDocuments), databaseName, count, collectionName, metaIds);
    }

    public static void LogPurgedDocuments(this ILogger logger, string databaseName, int count, string collectionName, string[] metaIds)
    {
        logger.LogInformation(Db(LoggingConstants.PurgedDocuments), databaseName, count, collectionName, metaIds);
    }

    public static void LogPurgingDocument(this ILogger logger, string databaseName, string metaId, string collectionName)
    {
        logger.LogDebug(Db(LoggingConstants.PurgingDocument), databaseName, metaId, collectionName);
    }

    public static void LogPurgedDocument(this ILogger logger, string databaseName, string metaId, string collectionName)
    {
        logger.LogDebug(Db(LoggingConstants.PurgedDocument), databaseName, metaId, collectionName);
    }

    public static void LogDocumentToPurgeCouldNotBeFound(this ILogger logger, string databaseName, string metaId, string collectionName)
    {
        // Of the purge helpers, only the one for a document that cannot be found logs as a
        // warning.
        logger.LogWarning(Db(LoggingConstants.DocumentToPurgeCouldNotBeFound), databaseName, metaId, collectionName);
    }

    #endregion

    #region Replicators

    public static void LogChannelAddedToCollection(this ILogger logger, string databaseName, string channel, string collectionName, string syncConfigurationId)
    {
        // The template receives database, channel, collection and sync configuration id in
        // parameter order.
        logger.LogDebug(Db(LoggingConstants.ChannelAddedToCollection), databaseName, channel, collectionName, syncConfigurationId);
    }

    public static void LogChannelRemovedFromCollection(this ILogger logger, string databaseName, string channel, string collectionName, string syncConfigurationId)
    {
        logger.LogDebug(Db(LoggingConstants.ChannelRemovedFromCollection), databaseName, channel, collectionName, syncConfigurationId);
    }

    public static void LogReplicatorStarting(this ILogger logger, string databaseName, string syncConfigurationId, string replicatorConfiguration)
    {
        // The replicator configuration arrives as a ready string, not an object, so the caller
        // decides its form.
        logger.LogInformation(Db(LoggingConstants.ReplicatorStartingTemplate), databaseName, syncConfigurationId, replicatorConfiguration);
    }

    public static void LogReplicatorStarted(this ILogger logger, string databaseName, string syncConfigurationId, string replicatorConfiguration)
    {
        logger.LogInformation(Db(LoggingConstants.ReplicatorStartedTemplate), databaseName, syncConfigurationId, replicatorConfiguration);
    }

    public static void LogReplicatorNotStarted(this ILogger logger, string databaseName, string syncConfigurationId, string replicatorConfiguration)
    {
        logger.LogInformation(Db(LoggingConstants.ReplicatorNotStarted), databaseName, syncConfigurationId, replicatorConfiguration);
    }

    public static void LogReplicatorStatusChanged(this ILogger logger, string databaseName, string syncConfigurationId, ReplicatorStatus replicatorStatus)
    {
        // The status is flattened into one string before the call: activity, completed over total,
        // then the error message. For example, "Busy 3/10 " has a trailing space when there is no
        // error. The interpolation runs before LogDebug checks the level, so the string is built
        // even when Debug is off.
        logger.LogDebug(Db(LoggingConstants.ReplicatorStatusChangedTemplate), databaseName, syncConfigurationId,
            $"{replicatorStatus.Activity} {replicatorStatus.Progress.Completed}/{replicatorStatus.Progress.Total} {replicatorStatus.Error?.Message}");
    }

    public static void LogReplicatorStopping(this ILogger logger, string databaseName, string syncConfigurationId)
    {
        logger.LogInformation(Db(LoggingConstants.ReplicatorStoppingTemplate), databaseName, syncConfigurationId);
    }

    public static void LogReplicatorStopped(this ILogger logger, string databaseName, string syncConfigurationId)
    {
        logger.LogInformation(Db(LoggingConstants.ReplicatorStoppedTemplate), databaseName, syncConfigurationId);
    }

    public static void LogWaitingForReplicatorToStop(this ILogger logger, string databaseName, string syncConfigurationId)
    {
        // Waiting and done waiting bracket a stop wait at Debug, while the stopping and stopped
        // entries are written at Information.
        logger.LogDebug(Db(LoggingConstants.WaitingForReplicatorToStopTemplate), databaseName, syncConfigurationId);
    }

    public static void LogDoneWaitingForReplicatorToStop(this ILogger logger, string databaseName, string syncConfigurationId)
    {
        logger.LogDebug(Db(LoggingConstants.DoneWaitingForReplicatorToStopTemplate), databaseName, syncConfigurationId);
    }

    #endregion

    #region Sync manager

    public static void LogDataSourceLoggingIn(this ILogger logger, string databaseName, string syncChannelConfigurations)
    {
        // The login, logout, pause and resume helpers use templates without the database prefix.
        // The channel configurations arrive already formatted as one string.
        logger.LogInformation(LoggingConstants.DataSourceLoggingIn, databaseName, syncChannelConfigurations);
    }

    public static void LogDataSourceLoggedIn(this ILogger logger, string databaseName)
    {
        logger.LogInformation(LoggingConstants.DataSourceLoggedIn, databaseName);
    }

    public static void LogDataSourceLoggingOut(this ILogger logger, string databaseName)
    {
        logger.LogInformation(LoggingConstants.DataSourceLoggingOut, databaseName);
    }

    public static void LogDataSourceLoggedOut(this ILogger logger, string databaseName)
    {
        logger.LogInformation(LoggingConstants.DataSourceLoggedOut, databaseName);
    }

    public static void LogDataSourcePausing(this ILogger logger, string databaseName)
    {
        logger.LogInformation(LoggingConstants.DataSourcePausing, databaseName);
    }

    public static void LogDataSourcePaused(this ILogger logger, string databaseName)
    {
        logger.LogInformation(LoggingConstants.DataSourcePaused, databaseName);
    }

    public static void LogDataSourceResuming(this ILogger logger, string databaseName)
    {
        logger.LogInformation(LoggingConstants.DataSourceResuming, databaseName);
    }

    public static void LogDataSourceResumed(this ILogger logger, string databaseName)
    {
        logger.LogInformation(LoggingConstants.DataSourceResumed, databaseName);
    }

    public static void LogFoundSyncService(this ILogger logger, string databaseName, string syncConfigurationId, string? replicatorConfiguration)
    {
        // Unlike the other replicator helpers, this one accepts a null replicatorConfiguration,
        // which is written as (null).
        logger.LogDebug(Db(LoggingConstants.FoundSyncService), databaseName, syncConfigurationId, replicatorConfiguration);
    }

    public static void LogDidNotFindSyncService(this ILogger logger, string databaseName, string syncConfigurationId)
    {
        logger.LogDebug(Db(LoggingConstants.DidNotFindSyncService), databaseName, syncConfigurationId);
    }

    public static void LogRemovedSyncService(this ILogger logger, string databaseName, string syncConfigurationId, string replicatorConfiguration)
    {
        logger.LogInformation(Db(LoggingConstants.RemovedSyncService), databaseName, syncConfigurationId, replicatorConfiguration);
    }

    public static void LogAttemptingToAddChannelCollection(this ILogger logger, string databaseName, string syncConfigurationId, string channel, string collectionNames)
    {
        // The template receives channel before syncConfigurationId, the reverse of the parameter
        // order. The add, remove, not-removed and already-subscribed helpers below keep the same
        // order.
        logger.LogDebug(Db(LoggingConstants.AddingChannelCollections), databaseName, channel, syncConfigurationId, collectionNames);
    }

    public static void LogAttemptingToRemoveChannelCollection(this ILogger logger, string databaseName, string syncConfigurationId, string channel, string collectionNames)
    {
        logger.LogDebug(Db(LoggingConstants.RemovingChannelCollections), databaseName, channel, syncConfigurationId, collectionNames);
    }

    public static void LogAddedChannelCollections(this ILogger logger, string databaseName, string syncConfigurationId, string channel, string collectionNames, string replicatorConfiguration)
    {
        logger.LogInformation(Db(LoggingConstants.AddedChannelCollectionsWithConfiguration), databaseName, channel, syncConfigurationId, collectionNames, replicatorConfiguration);
    }

    public static void LogRemovedChannelCollections(this ILogger logger, string databaseName, string syncConfigurationId, string channel, string collectionNames, string replicatorConfiguration)
    {
        logger.LogInformation(Db(LoggingConstants.RemovedChannelCollections), databaseName, channel, syncConfigurationId, collectionNames, replicatorConfiguration);
    }

    public static void LogDidNotRemoveChannelCollections(this ILogger logger, string databaseName, string syncConfigurationId, string channel, string collectionNames)
    {
        logger.LogDebug(Db(LoggingConstants.DidNotRemoveChannelCollections), databaseName, channel, syncConfigurationId, collectionNames);
    }

    public static void LogAlreadySubscribedToChannel(this ILogger logger, string databaseName, string syncConfigurationId, string channel, string collectionNames)
    {
        logger.LogDebug(Db(LoggingConstants.AlreadySubscribedToChannel), databaseName, channel, syncConfigurationId, collectionNames);
    }

    public static void LogOneShotSyncServiceDisposedAndRemoved(this ILogger logger, string databaseName, string syncConfigurationId, string channel, string collectionNames)
    {
        // Unlike the channel helpers above, the one-shot helpers pass syncConfigurationId before
        // channel, which matches their parameter order.
        logger.LogInformation(Db(LoggingConstants.OneShotSyncServiceDisposedAndRemoved), databaseName, syncConfigurationId, channel, collectionNames);
    }

    public static void LogOneShotSyncServiceCancelledDisposedAndRemoved(this ILogger logger, string databaseName, string syncConfigurationId, string channel, string collectionNames)
    {
        // Differs from the previous helper only in its template, which marks the one-shot run as
        // cancelled.
        logger.LogInformation(Db(LoggingConstants.OneShotSyncServiceCancelledDisposedAndRemoved), databaseName, syncConfigurationId, channel, collectionNames);
    }

    #endregion
}

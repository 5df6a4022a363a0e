using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Configuration;
using Extensions.CouchbaseLite.Events;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Interface containing the base functionality for authentication and connecting of the local database to a sync gateway
/// for replication
/// </summary>
public interface ISyncManager {
    /// <summary>
    /// Sets the sync listener Log In or authorization code provided by the api for proper database access.
    /// If Anonymous, use empty string for this parameter
    /// </summary>
    /// <param name="idToken">The id or authorization token for database access</param>
    /// <param name="syncChannelConfigurations">The sync replicator configuration parameters</param>
    Task LogIn(string idToken, params SyncChannelConfiguration[] syncChannelConfigurations);

    /// <summary>
    /// Sets the sync listener Log out or removes authorization code
    /// </summary>
    Task LogOutAsync();

    /// <summary>
    /// Starts the sync listener
    /// </summary>
    /// <param name="syncChannelConfiguration">The sync replicator configuration parameters</param>
    Task StartContinuousReplicationAsync(SyncChannelConfiguration syncChannelConfiguration);

    /// <summary>
    /// Starts the sync listener for each configuration in turn
    /// </summary>
    /// <param name="syncChannelConfigurations">The sync replicator configuration parameters</param>
    Task StartContinuousReplicationAsync(params SyncChannelConfiguration[] syncChannelConfigurations);

    /// <summary>
    /// Stops the sync listener
    /// </summary>
    /// <param name="syncChannelConfigurations">The sync replicator configuration parameters</param>
    Task StopContinuousReplicationAsync(params SyncChannelConfiguration[] syncChannelConfigurations);

    /// <summary>
    /// Starts the represented on shot replication
    /// </summary>
    /// <param name="syncChannelConfiguration">The sync replicator configuration parameters</param>
    Task StartOneShotReplicationAsync(SyncChannelConfiguration syncChannelConfiguration,
        Action<SyncServiceStatusChangedEventArgs>? onReplicationStatusChanged);

    /// <summary>
    /// Stops the represented one shot replication
    /// </summary>
    Task StopOneShotReplicationAsync(params SyncChannelConfiguration[] syncChannelConfigurations);

    /// <summary>
    /// Pauses the sync listener
    /// </summary>
    Task PauseAsync();

    /// <summary>
    /// Resumes the sync listener
    /// </summary>
    void Resume();
}

namespace OblaDor.Maui.Application.Models;

/// <summary>
/// Represents the replicator status.
/// </summary>
public class SyncStatus
{
    /// <summary>
    /// Gets the status of the replicator.
    /// </summary>
    public SyncReplicatorStatus Status { get; }

    /// <summary>
    /// Gets or sets the progress for the changes that have been processed.
    /// </summary>
    public ulong Completed { get; set; }

    /// <summary>
    /// Gets or sets the progress for the total changes that have occurred since the last checkpoint.
    /// </summary>
    public ulong Total { get; set; }

    /// <summary>
    /// Gets the most recent error that occurred during replication.
    /// </summary>
    /// <remarks>
    /// May occur if there is a replication error - check the AccessControlOnDatabaseErrors enumeration of possible values.
    /// Note that transient network issues won't be reported through a null error value but the SDK will attempt a retry depending on the backoff configuration.
    /// </remarks>
    public Exception? Error { get; }

    /// <summary>
    /// Gets the sync channel.
    /// </summary>
    public SyncChannelConfiguration SyncChannelConfiguration { get; }

    /// <summary>
    /// Gets a value indicating whether the sync process was cancelled.
    /// </summary>
    public bool IsCancelled { get; } 

    /// <summary>
    /// Gets a value indicating whether the replicator is stopped.
    /// </summary>
    public bool IsStopped => Status == SyncReplicatorStatus.Stopped;

    /// <summary>
    /// Gets a value indicating whether replication has completed.
    /// </summary>
    /// <remarks>
    /// Used for one-off replication where it will be false if you are in continuous replication.
    /// </remarks>
    public bool IsCompleted => Status == SyncReplicatorStatus.Stopped && !IsCancelled && Error == null;

    /// <summary>
    /// Initializes a new instance of the <see cref="SyncStatus" /> class.
    /// </summary>
    /// <param name="status">The status of the replicator.</param>
    /// <param name="completed">The progress for the changes that have been processed.</param>
    /// <param name="total">The progress for the total changes that have occurred since the last checkpoint.</param>
    /// <param name="error">The most recent error if an error occurred during replication.</param>
    /// <param name="syncChannelConfiguration">The sync channel.</param>
    /// <param name="isCancelled">A value indicating whether the sync process was cancelled.</param>
    /// <exception cref="ArgumentNullException">The <paramref name="syncChannelConfiguration"/> is <c>null</c>.</exception>
    public SyncStatus(SyncReplicatorStatus status, ulong completed, ulong total, Exception? error, SyncChannelConfiguration syncChannelConfiguration, bool isCancelled)
    {
        // Checked first because Equals and GetHashCode dereference or hash this value, and a
        // status without a channel cannot be attributed to one.
        ArgumentNullException.ThrowIfNull(syncChannelConfiguration);

        Status = status;
        // Completed and Total stay settable after construction, so a status used as a dictionary
        // key changes its hash if either is updated.
        Completed = completed;
        Total = total;
        Error = error;
        SyncChannelConfiguration = syncChannelConfiguration;
        IsCancelled = isCancelled;
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        // Null and other types are unequal; a subclass instance can compare equal to a base
        // instance because only the type test is done.
        if (obj is not SyncStatus other)
        {
            return false;
        }

        // Every field takes part, so two reports differing only in progress counts are unequal;
        // consumers that deduplicate by equality will still see each progress step.
        return Status.Equals(other.Status)
               && Completed.Equals(other.Completed)
               && Total.Equals(other.Total)
               && Equals(Error, other.Error)
               && SyncChannelConfiguration.Equals(other.SyncChannelConfiguration)
               && IsCancelled.Equals(other.IsCancelled);
    }

    /// <inheritdoc />
    public override int GetHashCode() =>
        HashCode.Combine(Status, Completed, Total, Error, SyncChannelConfiguration, IsCancelled);
}

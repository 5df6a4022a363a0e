/*
 * One-shot variant of the sync service: its constructor requires IsContinuous to be false, and it
 * remembers the last channel configuration that changed the subscriptions. When the replicator
 * stops, it passes that configuration and a cancel flag to an optional callback, and this runs
 * before the shared status callback. StopAsync sets the flag before stopping, so a stop requested
 * by the caller is reported as cancelling in both callbacks, while a replicator that finishes on
 * its own reports false.
 */
using Extensions.CouchbaseLite.Configuration;
using Microsoft.Extensions.Logging;
using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Events;

namespace Extensions.CouchbaseLite.Services;

internal class DataSyncServiceOneShot : DataSyncServiceBase
{
    /// <summary>
    /// Null until an add changes the subscriptions; it is passed as-is to the stopped callback.
    /// </summary>
    private SyncChannelConfiguration? _syncChannelConfiguration;
    private bool _replicatorCancelling;
    private readonly Action<OneShotReplicatorStoppedEventArgs>? _onReplicatorStopped;

    internal DataSyncServiceOneShot(DataSyncConfiguration dataSyncConfiguration,
                                    ICollectionProvider collectionProvider,
                                    ILoggerFactory? loggerFactory,
                                    ICertificateProvider? certificateProvider,
                                    Action<SyncServiceStatusChangedEventArgs>? onReplicationStatusChanged,
                                    Action<OneShotReplicatorStoppedEventArgs>? onReplicatorStopped)
        : base(dataSyncConfiguration, collectionProvider, loggerFactory?.CreateLogger<DataSyncServiceOneShot>(), certificateProvider, onReplicationStatusChanged)
    {
        _replicatorCancelling = false;
        _onReplicatorStopped = onReplicatorStopped;
        ValidateConfiguration(false);
    }
  
    protected override bool IsCancelling => _replicatorCancelling;

    protected override void OnReplicatorStopped() => _onReplicatorStopped?.Invoke(new OneShotReplicatorStoppedEventArgs(_syncChannelConfiguration, _replicatorCancelling));

    internal override bool TryAddConfiguration(SyncChannelConfiguration syncChannelConfiguration, out IList<string> addedCollectionNames)
    {
        // Only an add that changed the map replaces the saved configuration; a duplicate add keeps
        // the earlier one.
        var configurationChanged = base.TryAddConfiguration(syncChannelConfiguration, out addedCollectionNames);
        if (configurationChanged)
        {
            // save for later
            _syncChannelConfiguration = syncChannelConfiguration;
        }
            return configurationChanged;
    }

    internal override async Task StopAsync()
    {
        // Set before the base stop, so the Stopped status raised during the wait already reports
        // cancelling.
        _replicatorCancelling = true;
        await base.StopAsync();
    }
}

/*
 * Continuous variant of the sync service: its constructor rejects any configuration whose
 * IsContinuous is false, and it logs under its own category.
 */
using Extensions.CouchbaseLite.Configuration;
using Microsoft.Extensions.Logging;
using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Events;

namespace Extensions.CouchbaseLite.Services;

internal class DataSyncServiceContinuous : DataSyncServiceBase
{
    internal DataSyncServiceContinuous(DataSyncConfiguration dataSyncConfiguration,
                                        ICollectionProvider collectionProvider,
                                        ILoggerFactory? loggerFactory,
                                        ICertificateProvider? certificateProvider,
                                        Action<SyncServiceStatusChangedEventArgs>? onReplicationStatusChanged)
        : base(dataSyncConfiguration, collectionProvider, loggerFactory?.CreateLogger<DataSyncServiceContinuous>(), certificateProvider, onReplicationStatusChanged) => ValidateConfiguration(true);

    /// <summary>
    /// Takes no action on Stopped, so callers learn of it only through the shared status callback.
    /// </summary>
    protected override void OnReplicatorStopped() {  }
}

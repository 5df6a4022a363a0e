/*
 * Manages one Couchbase Lite replicator whose per-collection channel filters are collected before
 * it is built. Callers register channels with TryAddChannelToCollection, which checks them against
 * the DataSyncConfiguration scope and collection names and stores them under a "scope.collection"
 * key. Start merges those filters into the configuration from the subclass's
 * GetReplicatorConfiguration and creates the replicator only when at least one collection results;
 * later Start calls reuse it. StopAsync waits for the Stopped status before disposing the
 * replicator, after which the next Start rebuilds the configuration from the stored channels.
 */
using System.Security.Cryptography.X509Certificates;
using Couchbase.Lite;
using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Configuration;
using Extensions.CouchbaseLite.Exceptions;
using Extensions.CouchbaseLite.Extensions;
using Microsoft.Extensions.Logging;

namespace Extensions.CouchbaseLite.Services;

internal abstract class BaseDataSyncService : IDisposable
{
    /// <summary>
    /// Set only when the configuration names a pinned certificate and a provider is given,
    /// otherwise null; exposed to subclasses.
    /// </summary>
    protected readonly X509Certificate2? Certificate;
    private readonly ICollectionProvider _collectionProvider;
    private readonly ILogger? _logger;
    private Replicator? _replicator;
    private ListenerToken? _replicatorListenerToken;
    /// <summary>
    /// Keys are "scope.collection" and values hold distinct channel names in the order added. The
    /// map is read only when a replicator is built, so channels added while one exists take effect
    /// after StopAsync and the next Start.
    /// </summary>
    private readonly Dictionary<string, List<string>> _channelsByCollectionFullName;
    /// <summary>
    /// Also used to split the keys, so a scope or collection name that contains a '.' makes
    /// GetConfiguration throw.
    /// </summary>
    private const char CollectionFullNameDelimiter = '.';

    protected abstract ReplicatorConfiguration GetReplicatorConfiguration();

    internal DataSyncConfiguration DataSyncConfiguration { get; }

    /// <summary>
    /// Random per instance and written into log entries, which tells the replicator activity of
    /// different instances apart.
    /// </summary>
    internal Guid Guid { get; }

    protected BaseDataSyncService(
        DataSyncConfiguration dataSyncConfiguration,
        ICollectionProvider collectionProvider,
        ILogger<BaseDataSyncService>? logger,
        ICertificateProvider? certificateProvider)
    {
        Guid = Guid.NewGuid();
        DataSyncConfiguration = dataSyncConfiguration;
        _collectionProvider = collectionProvider;
        _channelsByCollectionFullName = new Dictionary<string, List<string>>();
        _logger = logger;

        if (dataSyncConfiguration.PinnedCertificateName != null && certificateProvider != null)
        {
            Certificate = certificateProvider.GetCertificate(dataSyncConfiguration.PinnedCertificateName);
        }
    }

    /// <summary>
    /// Returns false when no replicator exists. Otherwise it returns true only if each named
    /// collection is in the replicator's configuration and that collection's channel list contains
    /// the channel; an empty name list yields true. Collections are matched by name alone, whatever
    /// their scope.
    /// </summary>
    internal bool HasChannelSubscriptions(string channel, params string[] collectionNames)
    {
        if (_replicator != null)
        {
            var hasChannelSubscriptions = true;

            for (int i = 0; i < collectionNames.Length; i++)
            {
                var coll = _replicator.Config.Collections.FirstOrDefault(c => c.Name == collectionNames[i]);

                if (coll == null)
                {
                    hasChannelSubscriptions = false;
                }
                else
                {
                    var co = _replicator.Config.GetCollectionConfig(coll);

                    hasChannelSubscriptions &= co != null 
                        && co.Channels != null 
                        && co.Channels.Contains(channel);
                }

                // The first collection that fails settles the result, so the loop stops there.
                if (!hasChannelSubscriptions)
                {
                    break;
                }
            }

            return hasChannelSubscriptions;
        }

        return default;
    }

    /// <summary>
    /// Returns true when the collection key or the channel is new, and false when the pair was
    /// already registered. Throws CBLiteException for a scope or collection that the configuration
    /// does not list.
    /// </summary>
    internal bool TryAddChannelToCollection(string channel, string collectionName, string collectionScope)
    {
        ArgumentException.ThrowIfNullOrEmpty(channel);

        if (collectionScope != DataSyncConfiguration.ScopeName || !DataSyncConfiguration.CollectionNames.Contains(collectionName))
        {
            throw new CBLiteException($"Requested collection.name: {collectionScope}.{collectionName} is not configured for {DataSyncConfiguration.Id}");
        }

        var hasCollectionBeenAdded = false;

        var collectionFullName = $"{collectionScope}{CollectionFullNameDelimiter}{collectionName}";
        if (!_channelsByCollectionFullName.TryGetValue(collectionFullName, out var channelFilters))
        {
            channelFilters = new List<string>();
            _channelsByCollectionFullName.Add(collectionFullName, channelFilters);
            hasCollectionBeenAdded = true;

            _logger?.LogCollectionAdded(collectionFullName, DataSyncConfiguration.Id);
        }

        if (!channelFilters.Contains(channel))
        {
            channelFilters.Add(channel);
            _channelsByCollectionFullName[collectionFullName] = channelFilters;
            hasCollectionBeenAdded = true;

            _logger?.LogChannelAddedToCollection(channel, collectionFullName, DataSyncConfiguration.Id);
        }

        return hasCollectionBeenAdded;
    }

    /// <summary>
    /// Starts from the subclass's base configuration and adds each stored collection, using its
    /// channel list as that collection's channel filter.
    /// </summary>
    private ReplicatorConfiguration GetConfiguration()
    {
        var config = GetReplicatorConfiguration();

        foreach (var channelByCollection in _channelsByCollectionFullName)
        {
            if (channelByCollection.Value.Count > 0)
            {
                // Example: "main.orders" splits into scope "main" and collection "orders".
                var nameParts = channelByCollection.Key.Split(CollectionFullNameDelimiter);

                if (nameParts.Length != 2)
                {
                    throw new CBLiteException($"unexpected scenario: nameParts.Length = {nameParts.Length}");
                }

                var collection = _collectionProvider.GetCollection(collectionName: nameParts[1], scopeName: nameParts[0]);

                // The name passed the configuration check in TryAddChannelToCollection, but the
                // database lookup can still find nothing; that aborts Start with CBLiteException.
                if (collection == null)
                {
                    throw new CBLiteException($"database is not configured for the {channelByCollection.Key} collection");
                }

                config.AddCollection(collection,
                    new CollectionConfiguration
                    {
                        Channels = channelByCollection.Value
                    });
            }
        }

        return config;
    }

    private void OnReplicatorStatusChanged(object? sender, ReplicatorStatusChangedEventArgs args) =>
        _logger?.LogReplicatorStatusChanged(DataSyncConfiguration.Id, Guid.ToString(), args.Status);

    /// <summary>
    /// Stops the replicator only if it is not already Stopped, then disposes and clears it; with no
    /// replicator, DisposeReplicator does nothing.
    /// </summary>
    internal async Task StopAsync()
    {
        if (_replicator != null)
        {
            if (_replicator.Status.Activity != ReplicatorActivityLevel.Stopped)
            {
                await StopReplicatorAsync().ConfigureAwait(false);
            }
        }

        DisposeReplicator();
    }

    private async Task StopReplicatorAsync()
    {
        ArgumentNullException.ThrowIfNull(_replicator, nameof(_replicator));

        if (_replicator.Status.Activity == ReplicatorActivityLevel.Stopped)
        {
            return;
        }

        // Completed by whichever of the listener or the check below sees Stopped first;
        // TrySetResult lets the second attempt pass without an exception.
        var tcs = new TaskCompletionSource();

        // The listener is attached before Stop is called, so the Stopped transition cannot be
        // missed.
        var listenerToken = _replicator.AddChangeListener(
            (_, args) =>
            {
                // Stop is asynchronous; only the Stopped status marks completion.
                if (args.Status.Activity == ReplicatorActivityLevel.Stopped)
                {
                    _logger?.LogReplicatorStopped(DataSyncConfiguration.Id, Guid.ToString());
                    tcs.TrySetResult();
                }
            }
        );
        // A one-shot replicator may already have stopped before the listener was attached.
        if (_replicator.Status.Activity == ReplicatorActivityLevel.Stopped)
        {
            tcs.TrySetResult();
        }

        _logger?.LogReplicatorStopping(DataSyncConfiguration.Id, Guid.ToString());
        // Returns before the replicator has stopped; the await below blocks until the Stopped
        // status is seen.
        _replicator.Stop();

        _logger?.LogWaitingForReplicatorToStop(DataSyncConfiguration.Id, Guid.ToString());
        await tcs.Task.ConfigureAwait(false);
        _logger?.LogDoneWaitingForReplicatorToStop(DataSyncConfiguration.Id, Guid.ToString());

        // Only this temporary listener is removed here; the status listener added in Start stays
        // until DisposeReplicator.
        _replicator.RemoveChangeListener(listenerToken);
    }

    /// <summary>
    /// Builds the replicator on the first call; when no collection carries channels it logs and
    /// leaves none. Each call then starts the existing replicator again.
    /// </summary>
    internal void Start()
    {
        if (_replicator == null)
        {
            var config = GetConfiguration();

            if (config.Collections.Count > 0)
            {
                _replicator = new Replicator(config);

                _replicatorListenerToken = _replicator.AddChangeListener(OnReplicatorStatusChanged);
            }
            else
            {
                _logger?.LogReplicatorNotStarted(DataSyncConfiguration.Id, config.ToDebugString());
            }
        }

        if (_replicator != null)
        {
            _replicator.Start();

            _logger?.LogReplicatorStarted(DataSyncConfiguration.Id, Guid.ToString(), _replicator.Config.ToDebugString());
        }
    }

    /// <summary>
    /// Removes the status listener before disposing and nulls both fields, so a later Start builds
    /// a fresh replicator.
    /// </summary>
    private void DisposeReplicator()
    {
        if (_replicatorListenerToken.HasValue)
        {
            _replicator?.RemoveChangeListener(_replicatorListenerToken.Value);
            _replicatorListenerToken = null;
        }

        _replicator?.Dispose();
        _replicator = null;
    }

    /// <summary>
    /// Unlike StopAsync, this requests a stop without waiting for the Stopped status before
    /// disposing.
    /// </summary>
    public void Dispose()
    {
        _replicator?.Stop();
        DisposeReplicator();
    }
}

/*
 * Keeps, for one sync configuration, a map from scope and collection pairs to channel lists, and
 * turns that map into a Couchbase Lite replicator. Callers add or remove channel subscriptions
 * with TryAddConfiguration and TryRemoveConfiguration, which check each scope and collection
 * against the configuration. Start builds a ReplicatorConfiguration from the map and creates the
 * replicator on first use, but only when at least one collection has channels. Status changes pass
 * through OnReplicatorStatusChanged, first to a subclass hook on Stopped and then to the optional
 * callback. StopAsync waits for Stopped and then disposes the replicator, so the next Start builds
 * a fresh one from the current map.
 */
using System.Security.Cryptography.X509Certificates;
using Couchbase.Lite;
using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Configuration;
using Extensions.CouchbaseLite.Events;
using Extensions.CouchbaseLite.Models;
using Microsoft.Extensions.Logging;
using Extensions.CouchbaseLite.Exceptions;
using Extensions.CouchbaseLite.Extensions;
using CollectionFullName = System.Tuple<string, string>;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Subclasses supply OnReplicatorStopped and may override IsCancelling, TryAddConfiguration and
/// StopAsync; their constructors call ValidateConfiguration to require a matching IsContinuous.
/// </summary>
internal abstract class DataSyncServiceBase : IDisposable
{
    /// <summary>
    /// Looked up once in the constructor and reused by every built configuration; it stays null
    /// when no name is configured or no provider is given.
    /// </summary>
    private readonly X509Certificate2? _certificate;
    private readonly ICollectionProvider _collectionProvider;
    private readonly ILogger? _logger;
    /// <summary>
    /// Keyed by a (scope, collection) tuple, which compares by value, so equal names find the same
    /// entry. An entry is removed when its last channel goes, so every stored list holds at least
    /// one channel.
    /// </summary>
    private readonly Dictionary<CollectionFullName, List<string>> _channelsByCollectionFullName;
    private readonly Action<SyncServiceStatusChangedEventArgs>? _onReplicationStatusChanged;
    /// <summary>
    /// Used only to format scope.collection in log messages and exception text.
    /// </summary>
    private const char CollectionFullNameDelimiter = '.';


    /// <summary>
    /// Created lazily by Start and cleared by DisposeReplicator; while it exists, Start reuses it
    /// rather than rebuilding from the map.
    /// </summary>
    private Replicator? _replicator;
    /// <summary>
    /// Token for the OnReplicatorStatusChanged listener; DisposeReplicator removes it before
    /// disposing the replicator.
    /// </summary>
    private ListenerToken? _replicatorListenerToken;

    /// <summary>
    /// Called from the replicator's status listener each time a Stopped status arrives, before the
    /// status callback runs.
    /// </summary>
    protected abstract void OnReplicatorStopped();

    /// <summary>
    /// Whether a stop was requested, reported with every status.
    /// </summary>
    protected virtual bool IsCancelling => false;

    internal DataSyncConfiguration DataSyncConfiguration { get; }
    /// <summary>
    /// Null until Start has created a replicator; it lists the collections fixed when that
    /// replicator was built, not the current map.
    /// </summary>
    internal IList<string>? CollectionNames => _replicator?.Config.Collections.Select(c => c.Name).ToList();
    /// <summary>
    /// Assigned to Headers in every configuration GetReplicatorConfiguration builds; it starts
    /// empty.
    /// </summary>
    internal Dictionary<string, string> Headers { get; }

    /// <summary>
    /// Builds a new configuration from the current map on each read, so it can throw just as Start
    /// can.
    /// </summary>
    internal ReplicatorConfiguration ReplicatorConfiguration => GetConfiguration();


    protected DataSyncServiceBase(DataSyncConfiguration dataSyncConfiguration,
                                ICollectionProvider collectionProvider,
                                ILogger? logger,
                                ICertificateProvider? certificateProvider,
                                Action<SyncServiceStatusChangedEventArgs>? onReplicationStatusChanged)
    {
        DataSyncConfiguration = dataSyncConfiguration;
        _collectionProvider = collectionProvider;
        _channelsByCollectionFullName = [];
        _logger = logger;
        // Both a certificate name and a provider are needed; otherwise no server certificate is
        // pinned.
        if (!string.IsNullOrEmpty(dataSyncConfiguration.PinnedCertificateName) && certificateProvider is not null)
        {
            _certificate = certificateProvider.GetCertificate(dataSyncConfiguration.PinnedCertificateName);
        }
        _onReplicationStatusChanged = onReplicationStatusChanged;
        Headers = [];
    }

    /// <summary>
    /// Checks the live replicator's configuration rather than the map, so subscriptions added after
    /// the replicator was built are not seen. It returns true only if every listed collection in
    /// the scope carries the channel, and with no collection names it returns true once a
    /// replicator exists.
    /// </summary>
    internal bool HasChannelSubscriptions(string scope, string channel, params string[] collectionNames)
    {
        // shortcut evaluation if there is no replicator object yet
        if (_replicator is null)
        {
            return false;
        }

        // loop through each requested collection name
        foreach (var collectionName in collectionNames)
        {
            // check the replicator contains the requested collection name
            var replicatorCollection = _replicator.Config.Collections.FirstOrDefault(c => c.Scope.Name == scope && c.Name == collectionName);
            // A collection missing from the replicator fails the whole check.
            if (replicatorCollection is null)
            {
                return false;
            }

            // check that the requested collection name includes the requested channel
            var replicatorCollectionConfiguration = _replicator.Config.GetCollectionConfig(replicatorCollection);
            // A missing collection config or channel list counts as not subscribed.
            if (replicatorCollectionConfiguration is null || replicatorCollectionConfiguration.Channels is null || !replicatorCollectionConfiguration.Channels.Contains(channel))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Throws when the SyncServiceId belongs to another service. The out list names only the
    /// collections whose map changed. Example: for channel "c" on ["a","b"] where "a" already has
    /// "c", the list is ["b"] and the result is true.
    /// </summary>
    internal virtual bool TryAddConfiguration(
                            SyncChannelConfiguration syncChannelConfiguration,
                            out IList<string> addedCollectionNames)
    {
        ArgumentNullException.ThrowIfNull(syncChannelConfiguration);
        if (syncChannelConfiguration.SyncServiceId != DataSyncConfiguration.Id)
        {
            throw new CbLiteException("Unexpected SyncServiceId: " + syncChannelConfiguration.SyncServiceId);
        }

        addedCollectionNames = [];
        foreach (var collectionName in syncChannelConfiguration.CollectionNames)
        {
            if (TryAddChannelToCollection(syncChannelConfiguration.Channel,
                                                    collectionName,
                                                    syncChannelConfiguration.Scope))
            {
                addedCollectionNames.Add(collectionName);
            }
        }
        return addedCollectionNames.Any();
    }

    /// <summary>
    /// Throws CbLiteException when the scope differs from the configured scope or the collection is
    /// not configured. It returns true when the channel was newly added, so adding a duplicate
    /// channel returns false.
    /// </summary>
    private bool TryAddChannelToCollection(string channel, string collectionName, string collectionScope)
    {
        ArgumentException.ThrowIfNullOrEmpty(channel);
        ArgumentException.ThrowIfNullOrEmpty(collectionName);
        ArgumentException.ThrowIfNullOrEmpty(collectionScope);

        if (collectionScope != DataSyncConfiguration.ScopeName || !DataSyncConfiguration.CollectionNames.Contains(collectionName))
        {
            throw new CbLiteException($"Requested collection.name: {collectionScope}.{collectionName} is not configured for {DataSyncConfiguration.Id}");
        }

        var configurationChanged = false;

        // add the channel to the collection
        var collectionFullName = new CollectionFullName(collectionScope, collectionName);
        if (!_channelsByCollectionFullName.TryGetValue(collectionFullName, out var channels))
        {
            channels = [];
            _channelsByCollectionFullName.Add(collectionFullName, channels);
            // A new entry is always followed by adding the channel below, so no stored list stays
            // empty.
            configurationChanged = true;
        }

        if (!channels.Contains(channel))
        {
            channels.Add(channel);
            // update the settings for the collection
            _channelsByCollectionFullName[collectionFullName] = channels;
            configurationChanged = true;
            _logger?.LogChannelAddedToCollection(_collectionProvider.DatabaseName, channel, $"{collectionFullName.Item1}{CollectionFullNameDelimiter}{collectionFullName.Item2}", DataSyncConfiguration.Id);
        }

        return configurationChanged;
    }

    /// <summary>
    /// Mirrors TryAddConfiguration: the same service-id check, and the out list names collections
    /// that actually lost the channel.
    /// </summary>
    internal bool TryRemoveConfiguration(SyncChannelConfiguration syncChannelConfiguration, out IList<string> removedCollectionNames)
    {
        ArgumentNullException.ThrowIfNull(syncChannelConfiguration);
        if (syncChannelConfiguration.SyncServiceId != DataSyncConfiguration.Id)
        {
            throw new CbLiteException("Unexpected SyncServiceId: " + syncChannelConfiguration.SyncServiceId);
        }

        removedCollectionNames = [];
        foreach (var collectionName in syncChannelConfiguration.CollectionNames)
        {
            if (TryRemoveChannelFromCollection(syncChannelConfiguration.Channel,
                                                    collectionName,
                                                    syncChannelConfiguration.Scope))
            {
                removedCollectionNames.Add(collectionName);
            }
        }
        return removedCollectionNames.Any();
    }

    /// <summary>
    /// Applies the same configured scope and collection check as adding. It returns false when the
    /// collection has no entry or the channel is absent.
    /// </summary>
    private bool TryRemoveChannelFromCollection(string channel, string collectionName, string collectionScope)
    {
        ArgumentException.ThrowIfNullOrEmpty(channel);
        ArgumentException.ThrowIfNullOrEmpty(collectionName);
        ArgumentException.ThrowIfNullOrEmpty(collectionScope);

        if (collectionScope != DataSyncConfiguration.ScopeName || !DataSyncConfiguration.CollectionNames.Contains(collectionName))
        {
            throw new CbLiteException($"Requested collection.name: {collectionScope}.{collectionName} is not configured for {DataSyncConfiguration.Id}");
        }

        var configurationChanged = false;

        // remove the channel from the collection
        var collectionFullName = new CollectionFullName(collectionScope, collectionName);
        if (_channelsByCollectionFullName.TryGetValue(collectionFullName, out var channels))
        {
            var index = channels.IndexOf(channel);
            if (index != -1)
            {
                channels.RemoveAt(index);
                // Dropping the emptied key keeps HasAnyChannelSubscriptions accurate and keeps the
                // collection out of GetConfiguration.
                if (channels.Any())
                {
                    // update the settings for the collection
                    _channelsByCollectionFullName[collectionFullName] = channels;
                }
                else
                {
                    // all channels have been removed for the collection thus remove the collection by name
                    _channelsByCollectionFullName.Remove(collectionFullName);
                }
                configurationChanged = true;
                _logger?.LogChannelRemovedFromCollection(_collectionProvider.DatabaseName, channel, $"{collectionFullName.Item1}{CollectionFullNameDelimiter}{collectionFullName.Item2}", DataSyncConfiguration.Id);
            }
        }

        return configurationChanged;
    }

    /// <summary>
    /// True while any collection has at least one subscribed channel.
    /// </summary>
    internal bool HasAnyChannelSubscriptions() => _channelsByCollectionFullName.Any();

    /// <summary>
    /// A zero for the heartbeat or the max-attempts wait time leaves that property null instead of
    /// setting a zero TimeSpan.
    /// </summary>
    private ReplicatorConfiguration GetReplicatorConfiguration()
    {
        // new Uri throws when EndpointUrl is not a valid absolute URI, so a bad URL surfaces at
        // Start or when ReplicatorConfiguration is read.
        var replicatorConfiguration = new ReplicatorConfiguration(new URLEndpoint(new Uri(DataSyncConfiguration.EndpointUrl)))
        {
            ReplicatorType = DataSyncConfiguration.ReplicatorType,
            Continuous = DataSyncConfiguration.IsContinuous,
            Authenticator = GetAuthenticator(DataSyncConfiguration.AuthenticationType),
            PinnedServerCertificate = _certificate,
            Heartbeat = DataSyncConfiguration.HeartbeatSeconds == 0 ? null : TimeSpan.FromSeconds(DataSyncConfiguration.HeartbeatSeconds),
            MaxAttempts = DataSyncConfiguration.MaxAttempts,
            MaxAttemptsWaitTime = DataSyncConfiguration.MaxAttemptsWaitTimeSeconds == 0 ? null : TimeSpan.FromSeconds(DataSyncConfiguration.MaxAttemptsWaitTimeSeconds),
            Headers = Headers
        };

        return replicatorConfiguration;
    }

    /// <summary>
    /// Basic uses the configured username and password, OpenIdConnect gives no authenticator, and
    /// any other value throws NotSupportedException while the configuration is being built.
    /// </summary>
    private Authenticator? GetAuthenticator(AuthenticationType authenticationType) => authenticationType switch
    {
        AuthenticationType.Basic => new BasicAuthenticator(DataSyncConfiguration.Username, DataSyncConfiguration.Password),
        AuthenticationType.OpenIdConnect => null,   // not used for this type of authentication
        _ => throw new NotSupportedException($"Authentication type {authenticationType} is not supported.")
    };    

    /// <summary>
    /// Adds one CollectionConfiguration per map entry, with the channel list taken from the map.
    /// </summary>
    private ReplicatorConfiguration GetConfiguration()
    {
        var replicatorConfiguration = GetReplicatorConfiguration();
        foreach (var channelSetting in _channelsByCollectionFullName)
        {
            if (channelSetting.Value.Count > 0)
            {
                var collection = _collectionProvider.GetCollection(channelSetting.Key.Item2, channelSetting.Key.Item1);
                // GetCollection takes the name (Item2) first and the scope (Item1) second, and a
                // null result stops the whole build with a CbLiteException.
                if (collection is null)
                {
                    throw new CbLiteException($"database is not configured for the {channelSetting.Key.Item1}{CollectionFullNameDelimiter}{channelSetting.Key.Item2} collection");
                }
                replicatorConfiguration.AddCollection(collection, new CollectionConfiguration
                {
                    Channels = channelSetting.Value
                });
            }
        }

        return replicatorConfiguration;
    }

    /// <summary>
    /// Runs on the replicator's change-listener callback for the replicator created in Start.
    /// </summary>
    private void OnReplicatorStatusChanged(object? sender, ReplicatorStatusChangedEventArgs args)
    {
        _logger?.LogReplicatorStatusChanged(_collectionProvider.DatabaseName, DataSyncConfiguration.Id, args.Status);
        // Subclasses get a hook for the Stopped activity before the status callback runs, so that a
        // stopped one-shot no longer holds its collections when its caller hears of it.
        if (args.Status.Activity == ReplicatorActivityLevel.Stopped)
        {
            OnReplicatorStopped();
        }
        // IsCancelling is read after the hook, so each status carries the subclass's current stop
        // flag.
        _onReplicationStatusChanged?.Invoke(new SyncServiceStatusChangedEventArgs(new SyncServiceStatus(args.Status, IsCancelling)));
    }

    /// <summary>
    /// Safe to call with no replicator. It waits only when the replicator is not already stopped,
    /// and it always disposes, so a later Start rebuilds from the current map.
    /// </summary>
    internal virtual async Task StopAsync()
    {
        if (_replicator is not null)
        {
            if (_replicator.Status.Activity != ReplicatorActivityLevel.Stopped)
            {
                await StopReplicatorAsync().ConfigureAwait(false);
            }
        }
        DisposeReplicator();
    }

    /// <summary>
    /// Throws if there is no replicator; StopAsync calls it only when one exists.
    /// </summary>
    private async Task StopReplicatorAsync()
    {
        ArgumentNullException.ThrowIfNull(_replicator);

        if (_replicator.Status.Activity == ReplicatorActivityLevel.Stopped)
        {
            return;
        }

        // attach a change listener to determine when the replicator is fully stopped
        var tcs = new TaskCompletionSource();
        // The listener is registered before Stop so that the Stopped transition cannot be missed.
        var listenerToken = _replicator.AddChangeListener((_, args) =>
        {
            if (args.Status.Activity == ReplicatorActivityLevel.Stopped)
            {
                _logger?.LogReplicatorStopped(_collectionProvider.DatabaseName, DataSyncConfiguration.Id);
                tcs.TrySetResult();
            }
        });
        // A one-shot replicator may already have stopped before the listener was attached.
        if (_replicator.Status.Activity == ReplicatorActivityLevel.Stopped)
        {
            // TrySetResult tolerates both this path and the listener completing the same source.
            tcs.TrySetResult();
        }

        _logger?.LogReplicatorStopping(_collectionProvider.DatabaseName, DataSyncConfiguration.Id);
        _replicator.Stop();

        // Wait for the async task to complete
        _logger?.LogWaitingForReplicatorToStop(_collectionProvider.DatabaseName, DataSyncConfiguration.Id);
        // Resumes once either the listener or the check above has completed the source.
        await tcs.Task.ConfigureAwait(false);
        _logger?.LogDoneWaitingForReplicatorToStop(_collectionProvider.DatabaseName, DataSyncConfiguration.Id);

        // clean-up
        _replicator.RemoveChangeListener(listenerToken);
    }

    /// <summary>
    /// The first call that finds channels creates the replicator and its status listener. Later
    /// calls start that same replicator, so channel changes made afterwards are not applied until
    /// StopAsync disposes it.
    /// </summary>
    internal void Start()
    {
        if (_replicator is null)
        {
            var configuration = GetConfiguration();
            // With no subscribed collections no replicator is made, and only a log entry is
            // written; a later Start after adding channels can create it.
            if (configuration.Collections.Count > 0)
            {
                _replicator = new Replicator(configuration);
                _replicatorListenerToken = _replicator.AddChangeListener(OnReplicatorStatusChanged);
            }
            else
            {
                _logger?.LogReplicatorNotStarted(_collectionProvider.DatabaseName, DataSyncConfiguration.Id, configuration.ToDebugString());
            }
        }

        if (_replicator is not null)
        {
            _replicator.Start();
            _logger?.LogReplicatorStarted(_collectionProvider.DatabaseName, DataSyncConfiguration.Id, _replicator.Config.ToDebugString());
        }
    }

    /// <summary>
    /// Removes the status listener, disposes the replicator and clears both fields, so the next
    /// Start creates a new replicator.
    /// </summary>
    private void DisposeReplicator()
    {
        if (_replicatorListenerToken is ListenerToken token)
        {
            _replicator?.RemoveChangeListener(token);
            _replicatorListenerToken = null;
        }

        _replicator?.Dispose();
        _replicator = null;
    }

    /// <summary>
    /// Unlike StopAsync, this calls Stop without waiting for the Stopped status before disposing.
    /// </summary>
    public void Dispose()
    {
        _replicator?.Stop();
        DisposeReplicator();
    }

    /// <summary>
    /// Throws CbLiteException when the configuration's IsContinuous differs from what the subclass
    /// requires.
    /// </summary>
    protected void ValidateConfiguration(bool expectedIsContinuous)
    {
        if (DataSyncConfiguration.IsContinuous != expectedIsContinuous)
        {
            throw new CbLiteException($"Unexpected IsContinuous = {DataSyncConfiguration.IsContinuous} but expected = {expectedIsContinuous}.");
        }
    }
}

/*
 * Keeps the sync configurations for one database and runs replication services built from them,
 * held in two maps keyed by sync service id: one for continuous services and one for one-shot
 * services. Public calls first check a SyncChannelConfiguration against its registered
 * DataSyncConfiguration. They then take a single-slot semaphore and create, extend, stop or remove
 * services, mostly through UpdateSyncServiceAsync. OpenID Connect services need LogIn first, which
 * stores the id token that becomes a Bearer Authorization header; LogOutAsync clears it and
 * removes every OpenID Connect service. Each one-shot service is given OnOneShotReplicatorStopped,
 * which takes the same semaphore to dispose the service and drop its entry.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Configuration;
using Extensions.CouchbaseLite.Events;
using Extensions.CouchbaseLite.Exceptions;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Extensions.CouchbaseLite.Services
{
  /// <summary>
  /// All changes to the two service maps happen while holding _syncServiceSemaphore, but the checks
  /// against _syncConfigurationById and _idToken run before the lock is taken.
  /// </summary>
  internal class SyncManager : ISyncManager, IDisposable
  {
    private readonly string _databaseName;
    private readonly ILoggerFactory? _loggerFactory;
    private readonly ICollectionProvider _collectionProvider;
    private readonly ILogger<SyncManager>? _logger;
    private readonly ICertificateProvider? _certificateProvider;
    /// <summary>
    /// Fixed once the constructor finishes, and every later SyncServiceId lookup resolves here.
    /// </summary>
    private readonly Dictionary<string, DataSyncConfiguration> _syncConfigurationById;
    /// <summary>
    /// Holds at most one continuous service per configuration id. That service carries several
    /// channel and collection subscriptions and is removed when none remain or on logout.
    /// </summary>
    private readonly Dictionary<string, DataSyncServiceContinuous> _syncServiceContinuousById;
    /// <summary>
    /// Holds at most one one-shot service per configuration id. A second start for the same id
    /// throws until the first entry has been removed.
    /// </summary>
    private readonly Dictionary<string, DataSyncServiceOneShot> _syncServiceOneShotById;
    /// <summary>
    /// Count 1 and maximum 1, so it acts as a mutex. SemaphoreSlim is not reentrant, so code
    /// holding it calls only private helpers that do not take it themselves.
    /// </summary>
    private readonly SemaphoreSlim _syncServiceSemaphore;
    /// <summary>
    /// Null or empty means logged out. ValidateSyncChannelConfiguration checks it for OpenID
    /// Connect services, and UpdateSyncServiceAsync copies it into the Authorization header.
    /// </summary>
    private string? _idToken;

    internal SyncManager(string databaseName, IList<DataSyncConfiguration> dataSyncConfigurations,
      ICollectionProvider collectionProvider, ICertificateProvider? certificateProvider = null,
      ILoggerFactory? loggerFactory = null)
    {
      _databaseName = databaseName;
      _loggerFactory = loggerFactory;
      _collectionProvider = collectionProvider;
      _certificateProvider = certificateProvider;
      _logger = _loggerFactory?.CreateLogger<SyncManager>();

      _syncConfigurationById = new Dictionary<string, DataSyncConfiguration>();
      foreach (var dataSyncConfiguration in dataSyncConfigurations)
      {
        // Validates each entry before Add, so an invalid entry throws without being stored. A
        // repeated Id makes Dictionary.Add throw ArgumentException.
        EnsureSyncConfigurationValid(dataSyncConfiguration);
        _syncConfigurationById.Add(dataSyncConfiguration.Id, dataSyncConfiguration);
      }

      _syncServiceContinuousById = new Dictionary<string, DataSyncServiceContinuous>();
      _syncServiceOneShotById = new Dictionary<string, DataSyncServiceOneShot>();
      _syncServiceSemaphore = new SemaphoreSlim(1, 1);
    }

    public async Task LogIn(string idToken, params SyncChannelConfiguration[] syncChannelConfigurations)
    {
      ArgumentException.ThrowIfNullOrEmpty(idToken);
      ArgumentNullException.ThrowIfNull(syncChannelConfigurations);
      
      _logger?.LogDataSourceLoggingIn(_databaseName, syncChannelConfigurations.ToDebugString(scc => $"{scc.SyncServiceId}[{scc.Channel}{scc.CollectionNames.ToDebugString()}]"));

      foreach (var syncChannelConfiguration in syncChannelConfigurations)
      {
        // Each channel must belong to an OpenID Connect, continuous configuration. With false as
        // the login expectation, a channel is rejected while a token is already stored.
        ValidateSyncChannelConfiguration(syncChannelConfiguration, AuthenticationType.OpenIdConnect, false, true, false);
      }

      // Repeats the token check for the case of an empty array, where the loop above checks
      // nothing.
      if (!string.IsNullOrEmpty(_idToken))
      {
        throw new CbLiteException("The id token is set. Please log out first.");
      }

      // The token is stored before the lock is taken and before any service starts. If a later
      // step throws, the token stays set and a further LogIn fails until LogOutAsync runs.
      _idToken = idToken;

      // With no channels the call only records the token. Channels can be started later with
      // StartContinuousReplicationAsync, which requires the token.
      if (syncChannelConfigurations.Length == 0)
      {
        return;
      }

      await _syncServiceSemaphore.WaitAsync();

      try
      {
        // Any channel whose service id already has a continuous service aborts the whole call
        // before anything starts; the loop body throws on the first match.
        foreach (var syncChannelConfiguration in syncChannelConfigurations.Where(scc => _syncServiceContinuousById.ContainsKey(scc.SyncServiceId)))
        {
          throw new CbLiteException($"{syncChannelConfiguration.SyncServiceId} is already running - please log out first.");
        }

        foreach (var syncChannelConfiguration in syncChannelConfigurations)
        {
          // Each call creates or extends the continuous service for that id and attaches the
          // Bearer header built from the token just stored.
          await UpdateSyncServiceAsync(syncChannelConfiguration);
        }

        _logger?.LogDataSourceLoggedIn(_databaseName);
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    public async Task LogOutAsync()
    {
      _logger?.LogDataSourceLoggingOut(_databaseName);
      
      // Cleared before the lock is taken, so any validation that runs after this point sees the
      // caller as logged out.
      _idToken = null;

      // The synchronous Wait blocks the calling thread until the lock is free.
      _syncServiceSemaphore.Wait();

      try
      {
        // Only services whose configuration uses OpenID Connect are stopped, disposed and removed;
        // Basic-authenticated services keep running.
        var syncServiceContinuousKvpsToRemove = _syncServiceContinuousById
          .Where(kvp => kvp.Value.DataSyncConfiguration.AuthenticationType == AuthenticationType.OpenIdConnect);

        foreach (var syncServiceContinuousKvp in syncServiceContinuousKvpsToRemove)
        {
          await syncServiceContinuousKvp.Value.StopAsync();
          syncServiceContinuousKvp.Value.Dispose();
          _syncServiceContinuousById.Remove(syncServiceContinuousKvp.Key);
          _logger?.LogRemovedSyncService(_databaseName, syncServiceContinuousKvp.Key, syncServiceContinuousKvp.Value.ReplicatorConfiguration.ToDebugString());
        }

        var syncServiceOneShotKvpsToRemove = _syncServiceOneShotById
          .Where(kvp => kvp.Value.DataSyncConfiguration.AuthenticationType == AuthenticationType.OpenIdConnect);

        foreach (var syncServiceOneShotKvp in syncServiceOneShotKvpsToRemove)
        {
          await syncServiceOneShotKvp.Value.StopAsync();
          syncServiceOneShotKvp.Value.Dispose();
          _syncServiceOneShotById.Remove(syncServiceOneShotKvp.Key);
          _logger?.LogRemovedSyncService(_databaseName, syncServiceOneShotKvp.Key, syncServiceOneShotKvp.Value.ReplicatorConfiguration.ToDebugString());
        }

        _logger?.LogDataSourceLoggedOut(_databaseName);
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    public async Task PauseAsync()
    {
      _logger?.LogDataSourcePausing(_databaseName);

      await _syncServiceSemaphore.WaitAsync();

      try
      {
        // One-shot services are stopped, disposed and dropped, so Resume does not bring them back;
        // they must be started again with StartOneShotReplicationAsync.
        foreach (var syncServiceOneShotKvp in _syncServiceOneShotById)
        {
          var context = $"{syncServiceOneShotKvp.Key} {syncServiceOneShotKvp.Value.ReplicatorConfiguration.ToDebugString()}";
          _logger?.LogReplicatorStopping(_databaseName, context);
          await syncServiceOneShotKvp.Value.StopAsync();
          _logger?.LogReplicatorStopped(_databaseName, context);
          _logger?.LogDisposing(syncServiceOneShotKvp.Value, context);
          syncServiceOneShotKvp.Value.Dispose();
          _logger?.LogDisposed(syncServiceOneShotKvp.Value, context);
        }
        _syncServiceOneShotById.Clear();

        // Continuous services are stopped concurrently but stay in the map with their
        // subscriptions, which is what Resume restarts.
        await Task.WhenAll(_syncServiceContinuousById.Values.Select(syncService => syncService.StopAsync()))
          .ConfigureAwait(false);

        _logger?.LogDataSourcePaused(_databaseName);
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    public void Resume()
    {
      // Restarts every continuous service left in the map without checking the token or whether a
      // pause happened. One-shot services are not touched.
      _logger?.LogDataSourceResuming(_databaseName);

      _syncServiceSemaphore.Wait();

      try
      {
        foreach (var keyValuePair in _syncServiceContinuousById)
        {
          var replicatorConfiguration = keyValuePair.Value.ReplicatorConfiguration.ToDebugString();
          _logger?.LogReplicatorStarting(_databaseName, keyValuePair.Key, replicatorConfiguration);
          keyValuePair.Value.Start();
          _logger?.LogReplicatorStarted(_databaseName, keyValuePair.Key, replicatorConfiguration);
        }

        _logger?.LogDataSourceResumed(_databaseName);
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    public async Task StartContinuousReplicationAsync(SyncChannelConfiguration syncChannelConfiguration)
    {
      // Requires a channel and at least one collection, a continuous configuration, and a stored
      // token when the service uses OpenID Connect.
      ValidateSyncChannelConfiguration(syncChannelConfiguration, null, true, true, true);

      var collectionNamesString = syncChannelConfiguration.CollectionNames.ToDebugString();
      
      _logger?.LogAttemptingToAddChannelCollection(_databaseName, syncChannelConfiguration.SyncServiceId, syncChannelConfiguration.Channel, collectionNamesString);

      await _syncServiceSemaphore.WaitAsync();

      try
      {
        DataSyncServiceContinuous? dataSyncServiceContinuous;
        if (_syncServiceContinuousById.TryGetValue(syncChannelConfiguration.SyncServiceId, out dataSyncServiceContinuous))
        {
          _logger?.LogFoundSyncService(_databaseName, syncChannelConfiguration.SyncServiceId, dataSyncServiceContinuous.ReplicatorConfiguration?.ToDebugString());
        }
        else
        { 
          _logger?.LogDidNotFindSyncService(_databaseName, syncChannelConfiguration.SyncServiceId);
        }

        // Passing true skips the continuous map in that helper, so only a one-shot service already
        // holding one of these collections blocks the start. An existing continuous subscription
        // is handled just below.
        ThrowIfCollectionChannelAlreadyBeingSynced(syncChannelConfiguration, true);

        // If the existing service already covers this scope, channel and collections, nothing is
        // restarted and the call returns without error.
        if (dataSyncServiceContinuous != null &&
            dataSyncServiceContinuous.HasChannelSubscriptions(syncChannelConfiguration.Scope, syncChannelConfiguration.Channel, syncChannelConfiguration.CollectionNames.ToArray()))
        {
          _logger?.LogAlreadySubscribedToChannel(_databaseName, syncChannelConfiguration.SyncServiceId, syncChannelConfiguration.Channel, collectionNamesString);
          return;
        }

        await UpdateSyncServiceAsync(syncChannelConfiguration);
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    public async Task StartContinuousReplicationAsync(params SyncChannelConfiguration[] syncChannelConfigurations)
    {
      // Each configuration takes and releases the lock on its own, so a failure partway leaves the
      // earlier ones started.
      foreach (var syncChannelConfiguration in syncChannelConfigurations)
      {
        await StartContinuousReplicationAsync(syncChannelConfiguration);
      }
    }

    public async Task StartOneShotReplicationAsync(SyncChannelConfiguration syncChannelConfiguration, Action<SyncServiceStatusChangedEventArgs>? onReplicationStatusChanged)
    {
      // Requires a channel and collections, a non-continuous configuration, and a token for OpenID
      // Connect. The callback is accepted only because the configuration is not continuous.
      ValidateSyncChannelConfiguration(syncChannelConfiguration, null, true, false, true, onReplicationStatusChanged);
      _logger?.LogAttemptingToAddChannelCollection(_databaseName, syncChannelConfiguration.SyncServiceId, syncChannelConfiguration.Channel, syncChannelConfiguration.CollectionNames.ToDebugString());

      await _syncServiceSemaphore.WaitAsync();

      try
      {
        // Passing false also checks continuous services for the same scope, channel and
        // collection, as well as any one-shot service holding one of the collections.
        ThrowIfCollectionChannelAlreadyBeingSynced(syncChannelConfiguration, false);

        // Allows only one one-shot service per id at a time, whatever its channel.
        if (_syncServiceOneShotById.ContainsKey(syncChannelConfiguration.SyncServiceId))
        {
          throw new CbLiteException($"{syncChannelConfiguration.SyncServiceId} is already running.");
        }

        // The callback reaches a service only when UpdateSyncServiceAsync creates it, which the
        // check above ensures here.
        await UpdateSyncServiceAsync(syncChannelConfiguration, onReplicationStatusChanged);
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    public async Task StopContinuousReplicationAsync(params SyncChannelConfiguration[] syncChannelConfigurations)
    {
      foreach (var syncChannelConfiguration in syncChannelConfigurations)
      {
        // Passing null skips the token check, so channels can still be stopped after logout.
        ValidateSyncChannelConfiguration(syncChannelConfiguration, null, true, true, null);
      }

      await _syncServiceSemaphore.WaitAsync();

      try
      {
        // Collects the services touched by this call, so each is stopped and restarted once even
        // when several configurations target it.
        var changedDataSyncServicesById = new Dictionary<string, DataSyncServiceContinuous>();
        foreach (var syncChannelConfiguration in syncChannelConfigurations)
        {
          var collectionNamesString = syncChannelConfiguration.CollectionNames.ToDebugString();
          _logger?.LogAttemptingToRemoveChannelCollection(_databaseName, syncChannelConfiguration.SyncServiceId, syncChannelConfiguration.Channel, collectionNamesString);

          DataSyncServiceContinuous? dataSyncServiceContinuous;
          if (_syncServiceContinuousById.TryGetValue(syncChannelConfiguration.SyncServiceId, out dataSyncServiceContinuous))
          {
            _logger?.LogFoundSyncService(_databaseName, syncChannelConfiguration.SyncServiceId, dataSyncServiceContinuous.ReplicatorConfiguration?.ToDebugString());
            if (dataSyncServiceContinuous.TryRemoveConfiguration(syncChannelConfiguration, out var collectionNames))
            {
              if (!changedDataSyncServicesById.ContainsKey(syncChannelConfiguration.SyncServiceId))
              {
                changedDataSyncServicesById.Add(dataSyncServiceContinuous.DataSyncConfiguration.Id, dataSyncServiceContinuous);
              }
              else
              {
                changedDataSyncServicesById[dataSyncServiceContinuous.DataSyncConfiguration.Id] = dataSyncServiceContinuous;
              }
              _logger?.LogRemovedChannelCollections(_databaseName, syncChannelConfiguration.SyncServiceId,
                syncChannelConfiguration.Channel, collectionNames.ToDebugString(), dataSyncServiceContinuous.ReplicatorConfiguration.ToDebugString());
            }
            else
            {
              _logger?.LogDidNotRemoveChannelCollections(_databaseName, syncChannelConfiguration.SyncServiceId, syncChannelConfiguration.Channel, syncChannelConfiguration.CollectionNames.ToDebugString());
            }
          }
          else
          {
            _logger?.LogDidNotFindSyncService(_databaseName, syncChannelConfiguration.SyncServiceId);
          }
        }

        // All changed services are stopped together, then each restarts with its remaining
        // subscriptions or is disposed and removed. Example: a service subscribed to channels x
        // and y restarts with y when only x is stopped, and is removed when both are stopped in
        // one call.
        if (changedDataSyncServicesById.Any())
        {
          await Task.WhenAll(changedDataSyncServicesById.Select(changedDataSyncServiceKvp => changedDataSyncServiceKvp.Value.StopAsync())).ConfigureAwait(false);
          foreach (var changedDataSyncServiceKvp in changedDataSyncServicesById)
          {
            if (changedDataSyncServiceKvp.Value.HasAnyChannelSubscriptions())
            {
              changedDataSyncServiceKvp.Value.Start();
            }
            else
            {
              changedDataSyncServiceKvp.Value.Dispose();
              _syncServiceContinuousById.Remove(changedDataSyncServiceKvp.Value.DataSyncConfiguration.Id);
              _logger?.LogRemovedSyncService(_databaseName, changedDataSyncServiceKvp.Value.DataSyncConfiguration.Id, changedDataSyncServiceKvp.Value.ReplicatorConfiguration.ToDebugString());
            }
          }
        }
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    public async Task StopOneShotReplicationAsync(params SyncChannelConfiguration[] syncChannelConfigurations)
    {
      foreach (var syncChannelConfiguration in syncChannelConfigurations)
      {
        // Requires a non-continuous configuration with a channel and collections; the token state
        // is not checked.
        ValidateSyncChannelConfiguration(syncChannelConfiguration, null, true, false, null);
      }

      await _syncServiceSemaphore.WaitAsync();

      try
      {
        foreach (var syncChannelConfiguration in syncChannelConfigurations)
        {
          var collectionNamesString = syncChannelConfiguration.CollectionNames.ToDebugString();
          _logger?.LogAttemptingToRemoveChannelCollection(_databaseName, syncChannelConfiguration.SyncServiceId, syncChannelConfiguration.Channel, collectionNamesString);
          DataSyncServiceOneShot? dataSyncServiceOneShot;
          // A one-shot of the same service for another channel (another market's) is left alone.
          if (_syncServiceOneShotById.TryGetValue(syncChannelConfiguration.SyncServiceId, out dataSyncServiceOneShot) &&
              dataSyncServiceOneShot.HasChannelSubscriptions(syncChannelConfiguration.Scope, syncChannelConfiguration.Channel, syncChannelConfiguration.CollectionNames.ToArray()))
          {
            // Stops the service but does not dispose it or remove its entry here. Removal is left
            // to OnOneShotReplicatorStopped, the stop callback given to each one-shot service when
            // it was built.
            await dataSyncServiceOneShot.StopAsync();
            _logger?.LogRemovedSyncService(_databaseName, dataSyncServiceOneShot.DataSyncConfiguration.Id, dataSyncServiceOneShot.ReplicatorConfiguration.ToDebugString());
          }
          else
          {
            _logger?.LogDidNotFindSyncService(_databaseName, syncChannelConfiguration.SyncServiceId);
          }
        }
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    public void Dispose()
    {
      // Stops every service and empties both maps while holding the lock, waiting synchronously
      // for the StopAsync tasks.
      _syncServiceSemaphore.Wait();

      try
      {
        Task.WhenAll(_syncServiceContinuousById.Values.Select(syncService => syncService.StopAsync())).Wait();

        _syncServiceContinuousById.Clear();

        Task.WhenAll(_syncServiceOneShotById.Values.Select(syncService => syncService.StopAsync())).Wait();

        _syncServiceOneShotById.Clear();
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    /// <summary>
    /// Anonymous configurations are refused with NotSupportedException, and Basic needs a username
    /// and password. Any other authentication type passes with no further checks here; OpenID
    /// Connect gets its credential from LogIn.
    /// </summary>
    private void EnsureSyncConfigurationValid(DataSyncConfiguration dataSyncConfiguration)
    {
      ArgumentNullException.ThrowIfNull(dataSyncConfiguration);
      ArgumentException.ThrowIfNullOrEmpty(dataSyncConfiguration.Id);
      ArgumentException.ThrowIfNullOrEmpty(dataSyncConfiguration.EndpointUrl);
      ArgumentException.ThrowIfNullOrEmpty(dataSyncConfiguration.ScopeName);
      dataSyncConfiguration.CollectionNames.ThrowIfEmpty();

      foreach (var collectionName in dataSyncConfiguration.CollectionNames)
      {
        ArgumentException.ThrowIfNullOrEmpty(collectionName);
      }

      switch (dataSyncConfiguration.AuthenticationType)
      {
        case AuthenticationType.Anonymous:
          throw new NotSupportedException($"The {nameof(AuthenticationType)}: {nameof(AuthenticationType.Anonymous)} is not supported.");
        case AuthenticationType.Basic:
          ArgumentException.ThrowIfNullOrEmpty(dataSyncConfiguration.Username);
          ArgumentException.ThrowIfNullOrEmpty(dataSyncConfiguration.Password);
          break;
      }
    }
    /// <summary>
    /// Checks run in a fixed order and throw on the first failure: id, then channel and collections
    /// when required, registration, scope, authentication type, continuous flag, OpenID Connect
    /// login state, callback. A null expectation skips its check. For expectedIsLoggedInForOidc,
    /// true demands a token and false demands none, and that check applies only to OpenID Connect
    /// configurations.
    /// </summary>
    private void ValidateSyncChannelConfiguration(SyncChannelConfiguration syncChannelConfiguration, AuthenticationType? expectedAuthenticationType, bool requireChannelAndCollections, bool? expectedIsContinuous, bool? expectedIsLoggedInForOidc, Action<SyncServiceStatusChangedEventArgs>? onOneShotReplicationChanged = null)
    {
      ArgumentNullException.ThrowIfNull(syncChannelConfiguration);
      ArgumentException.ThrowIfNullOrEmpty(syncChannelConfiguration.SyncServiceId);

      if (requireChannelAndCollections)
      {
        ArgumentException.ThrowIfNullOrEmpty(syncChannelConfiguration.Channel);

        if (syncChannelConfiguration.CollectionNames.Count == 0)
        {
          throw new CbLiteException($"At least one collection name is required.  Found {syncChannelConfiguration.CollectionNames.Count} in the {nameof(SyncChannelConfiguration)} for {syncChannelConfiguration.SyncServiceId}.");
        }
      }

      if (!_syncConfigurationById.TryGetValue(syncChannelConfiguration.SyncServiceId, out var dataSyncconfiguration))
      {
        throw new CbLiteException($"The SyncServiceId {syncChannelConfiguration.SyncServiceId} is not part of the configuration.");
      }

      // The scope must equal the configured ScopeName under ordinary, case-sensitive string
      // equality.
      if (syncChannelConfiguration.Scope != dataSyncconfiguration.ScopeName)
      {
        throw new CbLiteException($"The SyncServiceId {dataSyncconfiguration.Id} has a different scope ({dataSyncconfiguration.ScopeName}) than requested: {syncChannelConfiguration.Scope}.");
      }

      if (expectedAuthenticationType != null && expectedAuthenticationType.Value != dataSyncconfiguration.AuthenticationType)
      {
        throw new CbLiteException($"{syncChannelConfiguration.SyncServiceId} was not configured for {expectedAuthenticationType.Value}.");
      }

      if (expectedIsContinuous != null && expectedIsContinuous.Value != dataSyncconfiguration.IsContinuous)
      {
        throw new CbLiteException($"{syncChannelConfiguration.SyncServiceId} is not configured for {nameof(DataSyncConfiguration.IsContinuous)}: {expectedIsContinuous.Value}.");
      }

      if (dataSyncconfiguration.AuthenticationType == AuthenticationType.OpenIdConnect &&
          expectedIsLoggedInForOidc != null)
      {
        if (expectedIsLoggedInForOidc.Value && string.IsNullOrEmpty(_idToken))
        {
          throw new CbLiteException("The id token is not set. Please log in first.");
        }

        if (!expectedIsLoggedInForOidc.Value && !string.IsNullOrEmpty(_idToken))
        {
          throw new CbLiteException("The id token is set. Please log out first.");
        }
      }

      if (onOneShotReplicationChanged != null && dataSyncconfiguration.IsContinuous)
      {
        throw new CbLiteException($"One shot replication changed delegate not allowed for continuous replication.");
      }
    }

    /// <summary>
    /// Must run while the lock is held. It reuses or creates the service for the configuration id,
    /// adds the OpenID Connect header if missing and adds the channel subscription. Only when that
    /// adds something does it purge the flagged collections and start the service. The status
    /// callback is used only when a new service is built.
    /// </summary>
    private async Task UpdateSyncServiceAsync(SyncChannelConfiguration syncChannelConfiguration, Action<SyncServiceStatusChangedEventArgs>? onReplicationStatusChanged = null)
    {
      if (!_syncConfigurationById.TryGetValue(syncChannelConfiguration.SyncServiceId, out var dataSyncConfiguration))
      {
        throw new CbLiteException($"No sync service was configured with ID {syncChannelConfiguration.SyncServiceId}");
      }

      // Set to true when a new service is created here, so a brand-new service is only started. A
      // reused one is stopped and started again to take in the new subscription. Example: a
      // continuous service on channel x that gains channel y leaves the flag false, so StopAsync
      // runs before Start.
      var anyExistingSync = false;
      DataSyncServiceBase? dataSyncServiceBase;
      if (dataSyncConfiguration.IsContinuous)
      {
        DataSyncServiceContinuous? dataSyncServiceContinuous;
        if (!_syncServiceContinuousById.TryGetValue(dataSyncConfiguration.Id, out dataSyncServiceContinuous))
        {
          dataSyncServiceContinuous = new DataSyncServiceContinuous(dataSyncConfiguration, _collectionProvider,
            _loggerFactory, _certificateProvider, onReplicationStatusChanged);
          anyExistingSync = true;
          _syncServiceContinuousById.Add(dataSyncConfiguration.Id, dataSyncServiceContinuous);
        }

        dataSyncServiceBase = dataSyncServiceContinuous;
      }
      else
      {
        DataSyncServiceOneShot? dataSyncServiceOneShot;
        if (!_syncServiceOneShotById.TryGetValue(dataSyncConfiguration.Id, out dataSyncServiceOneShot))
        {
          dataSyncServiceOneShot = new DataSyncServiceOneShot(dataSyncConfiguration, _collectionProvider,
            _loggerFactory, _certificateProvider, onReplicationStatusChanged, OnOneShotReplicatorStopped);
          anyExistingSync = true;
          _syncServiceOneShotById.Add(dataSyncConfiguration.Id, dataSyncServiceOneShot);
        }
        dataSyncServiceBase = dataSyncServiceOneShot;
      }

      if (dataSyncServiceBase == null)
      {
        throw new CbLiteException("Unexpected scenario: failed to create data sync service.");
      }

      // The header is added once per service and never refreshed, so a service keeps the token it
      // was built with while it stays in a map.
      if (dataSyncServiceBase.DataSyncConfiguration.AuthenticationType == AuthenticationType.OpenIdConnect &&
        !dataSyncServiceBase.Headers.ContainsKey("Authorization"))
      {
        dataSyncServiceBase.Headers.Add("Authorization", $"Bearer {_idToken}");
      }

      // collectionNames is used even when nothing was added; it drives the purge candidates and
      // the log entry.
      var configurationAdded = dataSyncServiceBase.TryAddConfiguration(syncChannelConfiguration, out var collectionNames);

      _logger?.LogAddedChannelCollections(_databaseName, syncChannelConfiguration.SyncServiceId, syncChannelConfiguration.Channel, collectionNames.ToDebugString(), dataSyncServiceBase.ReplicatorConfiguration.ToDebugString());

      var purgeDataEntities = new List<IDataEntityReadOnly>();
      // Keeps only the collections whose metadata sets PurgeSoftDeletedData.
      foreach (var collectionName in collectionNames)
      {
        var dataEntity = _collectionProvider.GetDataEntity(collectionName, syncChannelConfiguration.Scope, out var collectionMetadata);
        if (collectionMetadata.PurgeSoftDeletedData)
        {
          purgeDataEntities.Add(dataEntity);
        }
      }

      if (configurationAdded)
      {
        // Dynamic dispatch chooses the PurgeDocumentsFromCollection overload from each entity's
        // runtime type. All purges finish before the service is started.
        foreach (dynamic dataEntity in purgeDataEntities.Select(dataEntity => dataEntity))
        {
          _collectionProvider.PurgeDocumentsFromCollection(dataEntity);
        }

        if (!anyExistingSync)
        {
          await dataSyncServiceBase.StopAsync();
        }

        dataSyncServiceBase.Start();
      }
    }

    /// <summary>
    /// Takes the same lock, so it waits while a public call holds it. It does nothing when the id
    /// is no longer mapped, for example after PauseAsync has cleared the one-shot map. The
    /// Cancelled flag only changes which log entry is written.
    /// </summary>
    private void OnOneShotReplicatorStopped(OneShotReplicatorStoppedEventArgs args)
    {
      _syncServiceSemaphore.Wait();

      try
      {
        if (_syncServiceOneShotById.TryGetValue(args.Configuration.SyncServiceId, out var oneShotServiceToRemove))
        {
          oneShotServiceToRemove.Dispose();
          _syncServiceOneShotById.Remove(args.Configuration.SyncServiceId);

          if (args.Cancelled)
          {
            _logger?.LogOneShotSyncServiceCancelledDisposedAndRemoved(_databaseName, args.Configuration.SyncServiceId, args.Configuration.Channel,
              args.Configuration.CollectionNames.ToDebugString());
            return;
          }

          _logger?.LogOneShotSyncServiceDisposedAndRemoved(_databaseName, args.Configuration.SyncServiceId, args.Configuration.Channel,
            args.Configuration.CollectionNames.ToDebugString());
        }
      }
      finally
      {
        _syncServiceSemaphore.Release();
      }
    }

    /// <summary>
    /// With checkForOneShotOnly true only one-shot services are checked; with false, continuous
    /// services matching scope, channel and collection are checked too. One-shot services match on
    /// collection name alone, whatever their channel. Example: a one-shot service running for
    /// "orders" on channel A makes a start for "orders" on channel B throw at the first matching
    /// collection.
    /// </summary>
    private void ThrowIfCollectionChannelAlreadyBeingSynced(SyncChannelConfiguration syncChannelConfiguration, bool checkForOneShotOnly)
    {
      DataSyncServiceBase? subscribedDataSyncServiceBase = null;
      foreach (var collectionName in syncChannelConfiguration.CollectionNames)
      {
        if (!checkForOneShotOnly)
        {
          foreach (var keyValuePair in _syncServiceContinuousById
                     .Where(kvp => kvp.Value.CollectionNames != null &&
                                      kvp.Value.HasChannelSubscriptions(syncChannelConfiguration.Scope, syncChannelConfiguration.Channel, collectionName)))
          {
            subscribedDataSyncServiceBase = keyValuePair.Value;
          }
        }

        foreach (var keyValuePair in _syncServiceOneShotById
                   .Where(kvp => kvp.Value.CollectionNames != null &&
                                 kvp.Value.CollectionNames.Contains(collectionName)))
        {
          subscribedDataSyncServiceBase = keyValuePair.Value;
        }

        if (subscribedDataSyncServiceBase != null)
        {
          throw new CbLiteException($"Can't start {syncChannelConfiguration.SyncServiceId} with channel {syncChannelConfiguration.Channel} for collections {syncChannelConfiguration.CollectionNames.ToDebugString()} " +
                                    $"because {subscribedDataSyncServiceBase.DataSyncConfiguration.Id} is already replicating {subscribedDataSyncServiceBase.ReplicatorConfiguration?.ToDebugString()}.");
        }
      }
    }
  }
}

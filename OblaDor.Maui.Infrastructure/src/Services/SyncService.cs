/*
 * Drives Couchbase Lite replication through an injected data source's sync manager. Continuous
 * pulls are started and stopped, while one-shot pulls are awaited until the replicator reports a
 * stopped status. Each one-shot registers a TaskCompletionSource in a field or dictionary keyed by
 * profile, market or both. Its status callback converts the status, caches it, reports progress
 * and completes the source once stopped, and a finally block removes the registration. Page-level
 * methods run two one-shots together with Task.WhenAll, merge their progress, throw the first
 * error and return whether both completed. Cached statuses outlive their runs and back the
 * incomplete checks.
 */
using OblaDor.Maui.Application.Exceptions;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Infrastructure.Data.Helpers;
using OblaDor.Maui.Infrastructure.Logging;
using Extensions.CouchbaseLite;
using Extensions.CouchbaseLite.Configuration;
using Extensions.CouchbaseLite.Events;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.Logging;
using SyncChannelConfiguration = Extensions.CouchbaseLite.Configuration.SyncChannelConfiguration;
using Microsoft.Extensions.DependencyInjection;

namespace OblaDor.Maui.Infrastructure.Services
{
    public class SyncService : ISyncService
    {
        private readonly IDataSource _dataSource;
        private readonly ILogger<SyncService> _logger;
        /// <summary>
        /// A profile id is present here only while that profile's buyer-registrations one-shot is
        /// running, and the entry is removed when the run ends.
        /// </summary>
        private readonly Dictionary<string, TaskCompletionSource<Application.Models.SyncStatus>> _syncBuyerRegistrationsTaskCompletionSourceByProfileId = [];
        /// <summary>
        /// Holds the last status reported per profile. It is kept after the run ends and is read by
        /// the markets progress merge and by IsBuyerRegistrationsOneShotIncomplete.
        /// </summary>
        private readonly Dictionary<string, Application.Models.SyncStatus> _buyerRegistrationsOneShotSyncStatusByProfileId = [];
        /// <summary>
        /// Non-null only while the markets one-shot runs, and a second start during that time
        /// throws.
        /// </summary>
        private TaskCompletionSource<Application.Models.SyncStatus>? _syncMarketsTaskCompletionSource;
        /// <summary>
        /// Holds the last markets status. It is reset to null at the start of each run, and null
        /// counts as incomplete.
        /// </summary>
        private Application.Models.SyncStatus? _marketsOneShotSyncStatus;
        private TaskCompletionSource<Application.Models.SyncStatus>? _syncConfigurationItemsTaskCompletionSource;
        /// <summary>
        /// Holds the in-progress registrations per market, with the last statuses in the next
        /// field, following the same rules as the profile dictionaries.
        /// </summary>
        private readonly Dictionary<int, TaskCompletionSource<Application.Models.SyncStatus>> _syncPublicMarketDetailsTaskCompletionSourceByMarketId = [];
        private readonly Dictionary<int, Application.Models.SyncStatus> _publicMarketDetailsOneShotSyncStatusByMarketId = [];
        /// <summary>
        /// Keyed by a (profile, market) Tuple. Tuple equality compares the items, so a freshly
        /// built tuple with the same values finds an existing entry.
        /// </summary>
        private readonly Dictionary<Tuple<string, int>, TaskCompletionSource<Application.Models.SyncStatus>> _syncBuyerMarketTaskCompletionSourceByProfileAndMarketId = [];
        private readonly Dictionary<Tuple<string, int>, Application.Models.SyncStatus> _buyerMarketOneShotSyncStatusByProfileId = [];

        /// <summary>
        /// The data source is resolved as the keyed service CouchbaseLiteDatabase.
        /// </summary>
        public SyncService([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource, ILogger<SyncService> logger)
        {
            _dataSource = dataSource;
            _logger = logger;
        }

        public string DatabaseName => _dataSource.DataManager.DatabaseName;
        /// <summary>
        /// True from the moment any one-shot registers its completion source until its finally
        /// block clears it. Continuous replications do not count.
        /// </summary>
        public bool IsOneShotReplicationActive => _syncMarketsTaskCompletionSource != null
            || _syncConfigurationItemsTaskCompletionSource != null
            || _syncBuyerRegistrationsTaskCompletionSourceByProfileId.Any()
            || _syncPublicMarketDetailsTaskCompletionSourceByMarketId.Any()
            || _syncBuyerMarketTaskCompletionSourceByProfileAndMarketId.Any();

        public void LogIn(string idToken)
        {
            _dataSource.SyncManager.LogIn(idToken);
        }

        public async Task LogOutAsync()
        {
            await _dataSource.SyncManager.LogOutAsync();
        }

        /// <summary>
        /// Any exception is logged as critical and not rethrown, so this task completes normally
        /// either way.
        /// </summary>
        public async Task PauseAsync()
        {
            try
            {
                _logger.LogSyncServicePausing();
                await _dataSource.SyncManager.PauseAsync().ConfigureAwait(false);
                _logger.LogSyncServicePaused();
            }
            catch (Exception ex)
            {
                _logger.LogCriticalError("SyncService.PauseAsync", ex);
            }
        }

        /// <summary>
        /// Like PauseAsync, this logs any exception and does not rethrow it.
        /// </summary>
        public void Resume()
        {
            try
            {
                _logger.LogSyncServiceResuming();
                _dataSource.SyncManager.Resume();
                _logger.LogSyncServiceResumed();
            }
            catch (Exception ex)
            {
                _logger.LogCriticalError("SyncService.Resume", ex);
            }
        }

        /// <summary>
        /// Starts the continuous pull of ConfigurationItem and ERate documents, which the
        /// configuration-items one-shot stops first.
        /// </summary>
        public async Task StartContinuousConfigurationItemsReplicationAsync()
        {
            var configuration = SyncHelper.ContinuousConfigurationItemsConfiguration;
            await _dataSource.SyncManager.StartContinuousReplicationAsync(configuration);
        }

        //
        // Configuration Items Data
        //
        public async Task SyncConfigurationItemsPageDataOneShotAsync(Action<Application.Models.SyncStatus> updateProgressAction)
        {
            // Only one configuration-items one-shot may run at a time, and the field is non-null
            // while one does.
            if (_syncConfigurationItemsTaskCompletionSource != null)
                throw new InvalidOperationException("This one-shot is already running.");

            try
            {
                // Created before the replication starts so that the status callback has a source
                // to complete.
                _syncConfigurationItemsTaskCompletionSource = new TaskCompletionSource<Application.Models.SyncStatus>();
                // The sync manager refuses a one-shot of a collection and channel that a continuous
                // replication already syncs, so the continuous one stops; the caller starts it again.
                await _dataSource.SyncManager.StopContinuousReplicationAsync(SyncHelper.ContinuousConfigurationItemsConfiguration);

                await StartOneShotAsync(SyncHelper.OneShotConfigurationItemsConfiguration, args =>
                {
                    var syncStatus = SyncHelper.ToSyncStatus(args.Status.ReplicatorStatus, SyncHelper.OneShotConfigurationItemsConfiguration, args.Status.IsCancelled);

                    updateProgressAction(syncStatus);

                    // Progress is reported for every status, but the awaited source completes only
                    // on a stopped status.
                    if (syncStatus?.IsStopped == true)
                    {
                        _logger.LogStoppingRefresh(syncStatus);
                        // If a status arrives after the finally block has cleared the field, the
                        // null-conditional call does nothing.
                        _syncConfigurationItemsTaskCompletionSource?.SetResult(syncStatus);
                    }
                });

                // A stopped status that carries an error is turned into a sync exception here
                // rather than returned.
                var result = await _syncConfigurationItemsTaskCompletionSource.Task.ConfigureAwait(false);
                if (result.Error != null)
                    ThrowSyncError(result.Error);
            }
            finally
            {
                // Clearing the field lets the next call start and makes IsOneShotReplicationActive
                // false again.
                _syncConfigurationItemsTaskCompletionSource = null;
            }
        }

        //
        // All Markets Data
        //
        public async Task<bool> SyncAllMarketsPageDataOneShotAsync(string profileId, Action<Application.Models.SyncStatus> updateProgressAction)
        {
            // Runs both one-shots concurrently. Each callback adds the other's last cached counts
            // before reporting, so the caller sees one combined figure: markets at 30 of 100 with
            // registrations last at 5 of 20 reports 35 of 120. An InvalidOperationException from
            // either one surfaces through Task.WhenAll.
            var results = await Task.WhenAll([
                // All Markets
                SyncMarketsOneShotAsync(status =>
                {
                    if (_buyerRegistrationsOneShotSyncStatusByProfileId.TryGetValue(profileId, out var buyerRegistrationstatus))
                    {
                        status = new Application.Models.SyncStatus(status.Status, status.Completed + buyerRegistrationstatus.Completed, status.Total + buyerRegistrationstatus.Total, status.Error, status.SyncChannelConfiguration, status.IsCancelled);
                    }

                    updateProgressAction(status);
                }),
                // All Buyer Registrations
                SyncBuyerRegistrationsOneShotAsync(profileId, status =>
                {
                    if (_marketsOneShotSyncStatus != null)
                    {
                        status = new Application.Models.SyncStatus(status.Status, status.Completed + _marketsOneShotSyncStatus.Completed, status.Total + _marketsOneShotSyncStatus.Total, status.Error, status.SyncChannelConfiguration, status.IsCancelled);
                    }

                    updateProgressAction(status);
                }),
            ]);

            // Statuses are checked in array order, markets before registrations, and only the
            // first error is thrown.
            var firstError = results.FirstOrDefault(status => status?.Error != null);
            if (firstError?.Error != null)
            {
                ThrowSyncError(firstError.Error);
            }

            // True only when the final status of both runs is completed; any other final status
            // yields false.
            return results.All(syncStatus => syncStatus.IsCompleted);
        }

        /// <summary>
        /// The two halves treat a missing status differently. Markets with no cached status counts
        /// as incomplete, while a profile with no registrations status counts as complete.
        /// </summary>
        public bool IsAllMarketsPageDataOneShotIncomplete(string profileId) =>
            IsMarketsOneShotIncomplete() || IsBuyerRegistrationsOneShotIncomplete(profileId);

        //
        // Market Data
        //
        public async Task<bool> SyncMarketPageDataOneShotAsync(string profileId, int marketId, Action<Application.Models.SyncStatus> updateProgressAction)
        {
            // Built once and captured by the public-details callback to look up the buyer-market
            // status.
            var profileAndMarketId = new Tuple<string, int>(profileId, marketId);
            var results = await Task.WhenAll([
                // Buyer Market
                SyncBuyerMarketOneShotAsync(profileId, marketId, status =>
                {
                    // Uses the same merging as the all-markets page: the buyer-market counts plus
                    // this market's last public-details counts.
                    if (_publicMarketDetailsOneShotSyncStatusByMarketId.TryGetValue(marketId, out var publicMarketDetailsStatus))
                    {
                        status = new Application.Models.SyncStatus(status.Status, status.Completed + publicMarketDetailsStatus.Completed, status.Total + publicMarketDetailsStatus.Total, status.Error, status.SyncChannelConfiguration, status.IsCancelled);
                    }
                    updateProgressAction(status);
                }),
                // Public Market Details
                SyncPublicMarketDetailsOneShotAsync(marketId, status =>
                {
                    if (_buyerMarketOneShotSyncStatusByProfileId.TryGetValue(profileAndMarketId, out var syncStatus))
                    {
                        status = new Application.Models.SyncStatus(status.Status, status.Completed + syncStatus.Completed, status.Total + syncStatus.Total, status.Error, status.SyncChannelConfiguration, status.IsCancelled);
                    }
                    updateProgressAction(status);
                }),
            ]);

            // Errors and the return value follow the all-markets page: the first error in array
            // order is thrown, and true needs both runs completed.
            var firstError = results.FirstOrDefault(status => status?.Error != null);
            if (firstError?.Error != null)
            {
                ThrowSyncError(firstError.Error);
            }

            return results.All(syncStatus => syncStatus.IsCompleted);
        }

        /// <summary>
        /// Both checks return false when nothing is cached, so a market that was never synced
        /// reports as not incomplete.
        /// </summary>
        public bool IsMarketPageDataOneShotIncomplete(string profileId, int marketId) =>
            IsPublicMarketDetailsOneShotIncomplete(marketId) || IsBuyerMarketOneShotIncomplete(profileId, marketId);

        /// <summary>
        /// Starts the stalls-and-trips and blob-photo pair for this profile and market.
        /// </summary>
        public async Task StartContinuousBuyerMarketReplicationAsync(string profileId, int marketId)
        {
            var profileAndMarketId = new Tuple<string, int>(profileId, marketId);
            var configurations = SyncHelper.GetContinuousBuyerMarketConfigurations(profileAndMarketId);
            await _dataSource.SyncManager.StartContinuousReplicationAsync(configurations);
        }

        /// <summary>
        /// Rebuilds the same pair from the same ids, so the configurations passed to stop carry the
        /// names used at start.
        /// </summary>
        public async Task StopContinuousBuyerMarketReplicationAsync(string profileId, int marketId)
        {
            var profileAndMarketId = new Tuple<string, int>(profileId, marketId);
            var configurations = SyncHelper.GetContinuousBuyerMarketConfigurations(profileAndMarketId);
            await _dataSource.SyncManager.StopContinuousReplicationAsync(configurations);
        }

        public async Task StartContinuousBuyerBlobPhotosReplicationAsync()
        {
            var configuration = SyncHelper.ContinuousBuyerBlobPhotosConfiguration;
            await _dataSource.SyncManager.StartContinuousReplicationAsync(configuration);
        }

        /// <summary>
        /// Stops the market's two one-shots first, then its continuous pair. The completion-source
        /// dictionaries are not touched here.
        /// </summary>
        public async Task StopAllMarketSpecificReplicationAsync(string profileId, int marketId)
        {
            var profileAndMarketId = new Tuple<string, int>(profileId, marketId);
            var publicMarketDetailsConfiguration = SyncHelper.GetOneShotPublicMarketDetailsConfiguration(marketId);
            await _dataSource.SyncManager.StopOneShotReplicationAsync(publicMarketDetailsConfiguration);
            var buyerMarketConfiguration = SyncHelper.GetOneShotBuyerMarketConfiguration(profileAndMarketId);
            await _dataSource.SyncManager.StopOneShotReplicationAsync(buyerMarketConfiguration);

            var configurations = SyncHelper.GetContinuousBuyerMarketConfigurations(profileAndMarketId);
            await _dataSource.SyncManager.StopContinuousReplicationAsync(configurations);
        }

        private async Task<Application.Models.SyncStatus> SyncMarketsOneShotAsync(Action<Application.Models.SyncStatus> updateProgressAction)
        {
            // Only one markets one-shot may run at a time.
            if (_syncMarketsTaskCompletionSource != null)
                throw new InvalidOperationException("This one-shot is already running.");

            try
            {
                _syncMarketsTaskCompletionSource = new TaskCompletionSource<Application.Models.SyncStatus>();
                // Reset so that the registrations callback and IsMarketsOneShotIncomplete see no
                // numbers from an earlier run until this one reports.
                _marketsOneShotSyncStatus = null;

                await StartOneShotAsync(SyncHelper.AllMarketsOneShotConfiguration, args =>
                {
                    // Cached before reporting so that the registrations callback can merge these
                    // counts.
                    _marketsOneShotSyncStatus = SyncHelper.ToSyncStatus(args.Status.ReplicatorStatus, SyncHelper.AllMarketsOneShotConfiguration, args.Status.IsCancelled);

                    updateProgressAction(_marketsOneShotSyncStatus);

                    if (_marketsOneShotSyncStatus?.IsStopped == true)
                    {
                        _logger.LogStoppingRefresh(_marketsOneShotSyncStatus);
                        _syncMarketsTaskCompletionSource?.SetResult(_marketsOneShotSyncStatus);
                    }
                });

                return await _syncMarketsTaskCompletionSource.Task.ConfigureAwait(false);
            }
            finally
            {
                _syncMarketsTaskCompletionSource = null;
            }
        }

        /// <summary>
        /// A null status, whether before any run or at the start of one, counts as incomplete.
        /// </summary>
        private bool IsMarketsOneShotIncomplete() => _marketsOneShotSyncStatus?.IsCompleted != true;

        private async Task<Application.Models.SyncStatus> SyncBuyerRegistrationsOneShotAsync(string profileId, Action<Application.Models.SyncStatus> updateProgressAction)
        {
            // Only one run per profile may go at a time, but a different profile may run
            // concurrently.
            if (_syncBuyerRegistrationsTaskCompletionSourceByProfileId.ContainsKey(profileId))
                throw new InvalidOperationException($"This one-shot for profile {profileId} is already running.");

            // Registered before the replication starts, so IsOneShotReplicationActive reports it
            // at once. The callback closes over this local source, not over the dictionary entry.
            var tcs = new TaskCompletionSource<Application.Models.SyncStatus>();
            _syncBuyerRegistrationsTaskCompletionSourceByProfileId.Add(profileId, tcs);

            try
            {
                // Every profile uses the same all-registrations configuration; only the keys and
                // cached statuses differ per profile.
                await StartOneShotAsync(SyncHelper.AllBuyerRegistrationsOneShotConfiguration, args =>
                {
                    var syncStatus = SyncHelper.ToSyncStatus(args.Status.ReplicatorStatus, SyncHelper.AllBuyerRegistrationsOneShotConfiguration, args.Status.IsCancelled);
                    // Overwritten on each status and never removed, so the last status remains
                    // after the run.
                    _buyerRegistrationsOneShotSyncStatusByProfileId[profileId] = syncStatus;

                    updateProgressAction(syncStatus);

                    if (syncStatus?.IsStopped == true)
                    {
                        _logger.LogStoppingRefresh(syncStatus);
                        tcs.SetResult(syncStatus);
                    }
                });

                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                // Removing the entry lets the same profile start again.
                _syncBuyerRegistrationsTaskCompletionSourceByProfileId.Remove(profileId);
            }
        }

        /// <summary>
        /// No cached status means false, unlike the markets check.
        /// </summary>
        private bool IsBuyerRegistrationsOneShotIncomplete(string profileId)
        {
            if (!_buyerRegistrationsOneShotSyncStatusByProfileId.TryGetValue(profileId, out var syncStatus))
                return false;
            return !syncStatus.IsCompleted;
        }

        private async Task<Application.Models.SyncStatus> SyncPublicMarketDetailsOneShotAsync(int marketId, Action<Application.Models.SyncStatus> updateProgressAction)
        {
            // Only one run per market id may go at a time.
            if (_syncPublicMarketDetailsTaskCompletionSourceByMarketId.ContainsKey(marketId))
                throw new InvalidOperationException($"This one-shot for market {marketId} is already running.");

            var tcs = new TaskCompletionSource<Application.Models.SyncStatus>();
            _syncPublicMarketDetailsTaskCompletionSourceByMarketId.Add(marketId, tcs);

            try
            {
                await StartOneShotAsync(SyncHelper.GetOneShotPublicMarketDetailsConfiguration(marketId), args =>
                {
                    // The configuration is rebuilt for each status and carries the same name each
                    // time.
                    var syncStatus = SyncHelper.ToSyncStatus(args.Status.ReplicatorStatus, SyncHelper.GetOneShotPublicMarketDetailsConfiguration(marketId), args.Status.IsCancelled);
                    _publicMarketDetailsOneShotSyncStatusByMarketId[marketId] = syncStatus;

                    updateProgressAction(syncStatus);

                    if (syncStatus?.IsStopped == true)
                    {
                        _logger.LogStoppingRefresh(syncStatus);
                        tcs.SetResult(syncStatus);
                    }
                });

                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                // Removing the entry lets this market start again, while its cached status stays.
                _syncPublicMarketDetailsTaskCompletionSourceByMarketId.Remove(marketId);
            }
        }

        private bool IsPublicMarketDetailsOneShotIncomplete(int marketId)
        {
            if (!_publicMarketDetailsOneShotSyncStatusByMarketId.TryGetValue(marketId, out var status))
                return false;
            return !status.IsCompleted;
        }

        /// <summary>
        /// Builds a fresh tuple key; equality by value makes the guard and the removal match the
        /// entry added here.
        /// </summary>
        private async Task<Application.Models.SyncStatus> SyncBuyerMarketOneShotAsync(string profileId, int marketId, Action<Application.Models.SyncStatus> updateProgressAction)
        {
            var profileAndMarketId = new Tuple<string, int>(profileId, marketId);
            if (_syncBuyerMarketTaskCompletionSourceByProfileAndMarketId.ContainsKey(profileAndMarketId))
                throw new InvalidOperationException($"This one-shot for profile/market {profileAndMarketId.Item1}/{profileAndMarketId.Item2} is already running.");

            var tcs = new TaskCompletionSource<Application.Models.SyncStatus>();
            _syncBuyerMarketTaskCompletionSourceByProfileAndMarketId.Add(profileAndMarketId, tcs);

            try
            {
                await StartOneShotAsync(SyncHelper.GetOneShotBuyerMarketConfiguration(profileAndMarketId), args =>
                {
                    var syncStatus = SyncHelper.ToSyncStatus(args.Status.ReplicatorStatus, SyncHelper.GetOneShotBuyerMarketConfiguration(profileAndMarketId), args.Status.IsCancelled);
                    // Cached under the (profile, market) pair for the public-details callback and
                    // for IsBuyerMarketOneShotIncomplete.
                    _buyerMarketOneShotSyncStatusByProfileId[profileAndMarketId] = syncStatus;

                    updateProgressAction(syncStatus);

                    if (syncStatus?.IsStopped == true)
                    {
                        _logger.LogStoppingRefresh(syncStatus);
                        tcs.SetResult(syncStatus);
                    }
                });

                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                _syncBuyerMarketTaskCompletionSourceByProfileAndMarketId.Remove(profileAndMarketId);
            }
        }

        private bool IsBuyerMarketOneShotIncomplete(string profileId, int marketId)
        {
            // A new tuple finds the stored entry because Tuple compares by value.
            if (!_buyerMarketOneShotSyncStatusByProfileId.TryGetValue(new Tuple<string, int>(profileId, marketId), out var status))
                return false;
            return !status.IsCompleted;
        }

        /// <summary>
        /// An UnknownHost network error becomes a SyncServiceInternetOutageException, and any other
        /// error becomes a SyncServiceException. Both keep the original as the inner exception.
        /// </summary>
        private static void ThrowSyncError(Exception error)
        {
            if (error is Couchbase.Lite.CouchbaseNetworkException cbEx && cbEx.Error == Couchbase.Lite.CouchbaseLiteError.UnknownHost)
                throw new SyncServiceInternetOutageException("No internet access on device during one-shot data sync.", error);
            throw new SyncServiceException("An error occurred during data sync.", error);
        }

        /// <summary>
        /// Passes the callback's Invoke as the status handler. Callers wait on their completion
        /// source, not on this task, for the end of the run.
        /// </summary>
        private Task StartOneShotAsync(SyncChannelConfiguration configuration, Action<SyncServiceStatusChangedEventArgs> onSyncServiceStatusChanged)
        {
            return _dataSource.SyncManager.StartOneShotReplicationAsync(configuration, onSyncServiceStatusChanged.Invoke);
        }
    }
}

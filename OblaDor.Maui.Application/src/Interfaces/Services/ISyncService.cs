/*
 * Controls replication: login with an id token, logout, pause and resume, and one-shot syncs for
 * configuration, all markets and a single market, each reporting progress through a SyncStatus
 * callback. Continuous replications are started and stopped per market, with separate starts for
 * blob photos and configuration.
 */
using OblaDor.Maui.Application.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface ISyncService
{
    string DatabaseName { get; }

    void LogIn(string idToken);
    Task LogOutAsync();

    /// <summary>
    /// PauseAsync is awaited, but Resume is synchronous.
    /// </summary>
    Task PauseAsync();
    void Resume();

    bool IsOneShotReplicationActive { get; }

    Task SyncConfigurationItemsPageDataOneShotAsync(Action<SyncStatus> updateProgressAction);

    /// <summary>
    /// Returns a bool, unlike the configuration one-shot sync, which returns nothing.
    /// </summary>
    Task<bool> SyncAllMarketsPageDataOneShotAsync(
        string profileId,
        Action<SyncStatus> updateProgressAction);
    /// <summary>
    /// The incomplete checks are synchronous and take the same keys as their matching one-shot
    /// sync.
    /// </summary>
    bool IsAllMarketsPageDataOneShotIncomplete(string profileId);
    Task<bool> SyncMarketPageDataOneShotAsync(
        string profileId,
        int marketId,
        Action<SyncStatus> updateProgressAction);
    bool IsMarketPageDataOneShotIncomplete(string profileId, int marketId);
    Task StartContinuousBuyerMarketReplicationAsync(string profileId, int marketId);
    Task StopContinuousBuyerMarketReplicationAsync(string profileId, int marketId);
    Task StartContinuousBuyerBlobPhotosReplicationAsync();
    Task StartContinuousConfigurationItemsReplicationAsync();

    Task StopAllMarketSpecificReplicationAsync(string profileId, int marketId);
}

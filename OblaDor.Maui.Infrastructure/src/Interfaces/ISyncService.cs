/*
 * Declares the sync contract: login and logout, pause and resume, one-shot page-data syncs that
 * report progress through a SyncStatus callback, and starting or stopping continuous replication
 * per profile and market.
 */
using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Interfaces;

public interface ISyncService
{
    string DatabaseName { get; }

    void LogIn(string idToken);

    Task LogOutAsync();

    Task PauseAsync();

    void Resume();

    bool IsOneShotReplicationActive { get; }

    Task SyncConfigurationItemsPageDataOneShotAsync(Action<SyncStatus> updateProgressAction);

    /// <summary>
    /// Each one-shot sync has a matching check that takes the same keys, so callers can tell
    /// whether that run is still unfinished.
    /// </summary>
    bool IsConfigurationItemsPageDataOneShotIncomplete();

    Task<bool> SyncAllMarketsPageDataOneShotAsync(string profileId, Action<SyncStatus> updateProgressAction);

    bool IsAllMarketsPageDataOneShotIncomplete(string profileId);

    Task<bool> SyncMarketPageDataOneShotAsync(string profileId, int marketId, Action<SyncStatus> updateProgressAction);

    bool IsMarketPageDataOneShotIncomplete(string profileId, int marketId);

    Task StartContinuousBuyerMarketReplicationAsync(string profileId, int marketId);

    Task StopContinuousBuyerMarketReplicationAsync(string profileId, int marketId);

    Task StartContinuousBuyerBlobPhotosReplicationAsync();

    Task StopAllMarketSpecificReplicationAsync(string profileId, int marketId);
}

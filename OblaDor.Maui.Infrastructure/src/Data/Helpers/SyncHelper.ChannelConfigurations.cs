/*
 * Builds the sync channel configurations for the global, market and buyer scopes, and translates
 * replicator status into the application's status model. Fixed configurations are static readonly
 * instances, while those that depend on a market or profile are built fresh on each call.
 * Configurations that belong to the same sync run share a service id; for example, both one-shot
 * market configurations use the same id. Names come from expression-bodied properties, so the
 * field initializers do not depend on declaration order.
 */
using System;
using OblaDor.Maui.Application.Interfaces;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Configuration;
using SyncReplicatorStatus = OblaDor.Maui.Application.Models.SyncReplicatorStatus;

namespace OblaDor.Maui.Infrastructure.Data.Helpers;

public static class SyncHelper
{
    /// <summary>
    /// This channel value means every channel in the scope, and is used wherever a configuration is
    /// not narrowed to one market or profile.
    /// </summary>
    private static string AllChannels => "*";

    // Global

    private static string GlobalScopeName => "global";

    private static string ConfigurationItemsCollectionName => "configurationItems";

    private static string ContinousConfigurationItemsSyncServiceId => "sync-global-continuous";

    /// <summary>
    /// This is one shared instance for the app's lifetime, so changing its collection names changes
    /// them for every caller that uses it.
    /// </summary>
    public static readonly SyncChannelConfiguration ContinuousConfigurationItemsConfiguration = new()
    {
        SyncServiceId = ContinousConfigurationItemsSyncServiceId,
        Scope = GlobalScopeName,
        Channel = AllChannels,
        CollectionNames =
        {
            ConfigurationItemsCollectionName,
        },
    };

    private static string OneShotConfigurationItemsSyncServiceId => "sync-global-oneshot";

    /// <summary>
    /// It has the same scope, channel and collection as the continuous variant; only the service id
    /// differs, and that is what separates the one-shot run from the continuous one.
    /// </summary>
    public static readonly SyncChannelConfiguration OneShotConfigurationItemsConfiguration = new()
    {
        SyncServiceId = OneShotConfigurationItemsSyncServiceId,
        Scope = GlobalScopeName,
        Channel = AllChannels,
        CollectionNames =
        {
            ConfigurationItemsCollectionName,
        },
    };

    // Market

    private static string MarketScopeName => "market";

    private static string BrandsCollectionName => "brands";

    private static string MarketsCollectionName => "markets";

    private static string ExhibitorsCollectionName => "exhibitors";

    private static string FiltersCollectionName => "filters";

    private static string MarketContentBlocksCollectionName => "marketContentBlocks";

    private static string OneShotMarketsSyncServiceId => "sync-markets-oneshot";

    /// <summary>
    /// Syncs only the markets collection across all channels, under the same service id as the
    /// per-market details configuration below.
    /// </summary>
    public static readonly SyncChannelConfiguration AllMarketsOneShotConfiguration = new()
    {
        SyncServiceId = OneShotMarketsSyncServiceId,
        Scope = MarketScopeName,
        Channel = AllChannels,
        CollectionNames =
        {
            MarketsCollectionName,
        },
    };

    /// <summary>
    /// A new instance is built per call, and the channel is the market id as text: market 42 syncs
    /// channel "42" in the brands, exhibitors, filters and content block collections.
    /// </summary>
    public static SyncChannelConfiguration GetOneShotPublicMarketDetailsConfiguration(int marketId)
    {
        return new SyncChannelConfiguration
        {
            SyncServiceId = OneShotMarketsSyncServiceId,
            Scope = MarketScopeName,
            Channel = marketId.ToString(),
            CollectionNames =
            {
                BrandsCollectionName,
                ExhibitorsCollectionName,
                FiltersCollectionName,
                MarketContentBlocksCollectionName,
            },
        };
    }

    // Buyer

    private static string BuyerScopeName => "buyer";

    private static string ActivitiesCollectionName => "activities";

    private static string PhotosCollectionName => "photos";

    private static string MarketPlansCollectionName => "marketPlans";

    private static string MarketPlanItemsCollectionName => "marketPlanItems";

    private static string RegistrationsCollectionName => "registrations";

    private static string BlobPhotosCollectionName => "blobPhotos";

    private static string ProductScansCollectionName => "productScans";

    private static string BuyerBlobPhotosSyncServiceId => "sync-buyer-blob-photos-continuous";

    public static readonly SyncChannelConfiguration ContinuousBuyerBlobPhotosConfiguration = new()
    {
        SyncServiceId = BuyerBlobPhotosSyncServiceId,
        Scope = BuyerScopeName,
        Channel = AllChannels,
        CollectionNames =
        {
            BlobPhotosCollectionName,
        },
    };

    private static string ContinuousBuyerMarketSyncServiceId => "sync-buyer-continuous";

    /// <summary>
    /// Returns two configurations under one service id. The first narrows five buyer collections to
    /// the channel "profile-market", so ("p1", 42) gives "p1-42"; the second syncs registrations
    /// from every channel.
    /// </summary>
    public static SyncChannelConfiguration[] GetContinuousBuyerMarketConfigurations(Tuple<string, int> profileAndMarketId)
    {
        return
        [
            new SyncChannelConfiguration()
            {
                SyncServiceId = ContinuousBuyerMarketSyncServiceId,
                Scope = BuyerScopeName,
                Channel = $"{profileAndMarketId.Item1}-{profileAndMarketId.Item2}",
                CollectionNames =
                {
                    ActivitiesCollectionName,
                    MarketPlansCollectionName,
                    MarketPlanItemsCollectionName,
                    PhotosCollectionName,
                    ProductScansCollectionName,
                },
            },
            new SyncChannelConfiguration
            {
                SyncServiceId = ContinuousBuyerMarketSyncServiceId,
                Scope = BuyerScopeName,
                Channel = AllChannels,
                CollectionNames =
                {
                    RegistrationsCollectionName,
                },
            },
        ];
    }

    private static string OneShotMarketBuyerSyncServiceId => "sync-buyer-oneshot";

    /// <summary>
    /// Syncs registrations across all channels, sharing the one-shot buyer service id with the
    /// per-market configuration below.
    /// </summary>
    public static readonly SyncChannelConfiguration AllBuyerRegistrationsOneShotConfiguration = new()
    {
        SyncServiceId = OneShotMarketBuyerSyncServiceId,
        Scope = BuyerScopeName,
        Channel = AllChannels,
        CollectionNames =
        {
            RegistrationsCollectionName,
        },
    };

    /// <summary>
    /// This is the one-shot counterpart of the first continuous buyer configuration: it has the
    /// same five collections and "profile-market" channel, but no registrations entry.
    /// </summary>
    public static SyncChannelConfiguration GetOneShotBuyerMarketConfiguration(Tuple<string, int> profileAndMarketId)
    {
        return new SyncChannelConfiguration
        {
            SyncServiceId = OneShotMarketBuyerSyncServiceId,
            Scope = BuyerScopeName,
            Channel = $"{profileAndMarketId.Item1}-{profileAndMarketId.Item2}",
            CollectionNames =
            {
                ActivitiesCollectionName,
                MarketPlansCollectionName,
                MarketPlanItemsCollectionName,
                PhotosCollectionName,
                ProductScansCollectionName,
            },
        };
    }

    /// <summary>
    /// Maps a replicator status snapshot onto the application model. The completed and total
    /// progress counts, the error and the cancellation flag pass through unchanged, and the
    /// configuration is converted via ToAppSyncChannelConfiguration.
    /// </summary>
    public static Application.Models.SyncStatus ToSyncStatus(
        ReplicatorStatus replicatorStatus,
        SyncChannelConfiguration syncChannelConfiguration,
        bool isCancelled)
    {
        // Unlisted activity levels fall to the null arm instead of a default status, so the check
        // below can reject them.
        var status = replicatorStatus.Activity switch
        {
            ReplicatorActivityLevel.Busy => SyncReplicatorStatus.Busy,
            ReplicatorActivityLevel.Connecting => SyncReplicatorStatus.Connecting,
            ReplicatorActivityLevel.Idle => SyncReplicatorStatus.Idle,
            ReplicatorActivityLevel.Offline => SyncReplicatorStatus.Offline,
            ReplicatorActivityLevel.Stopped => SyncReplicatorStatus.Stopped,
            _ => (SyncReplicatorStatus?)null,
        };

        if (status == null)
        {
            // Any activity level without a mapping throws an ApplicationException naming the
            // value, rather than reporting a guessed status.
            throw new ApplicationException($"Unexpected replicator activity level: {replicatorStatus.Activity}");
        }

        return new Application.Models.SyncStatus(
            status.Value,
            replicatorStatus.Progress.Completed,
            replicatorStatus.Progress.Total,
            replicatorStatus.Error,
            syncChannelConfiguration.ToAppSyncChannelConfiguration(),
            isCancelled);
    }
}

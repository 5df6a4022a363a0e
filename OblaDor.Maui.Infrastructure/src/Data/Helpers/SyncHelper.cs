/*
 * Builds the Couchbase Lite replication configurations that the sync service uses. Each one goes
 * through the same fluent chain: select channels, name a channel from a filter, then set the pull
 * direction, the document types to accept, a configuration name and, for some, a document ID
 * default. Names end in _OneShot or _Continuous and embed any market or profile id, so calling a
 * factory twice with the same arguments yields the same name. ToSyncStatus turns a replicator
 * status into the app's SyncStatus record.
 */
using Extensions.CouchbaseLite;
using Extensions.CouchbaseLite.Configuration;
using Couchbase.Lite.Sync;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Helpers;

public class SyncHelper
{
    /// <summary>
    /// This is a static field, unlike the expression-bodied properties below. It is built once at
    /// type initialization and every access returns that instance, whereas each property access
    /// builds a new configuration.
    /// </summary>
    public static SyncChannelConfiguration AllMarketsOneShotConfiguration = ReplicationSelector
            .ChannelSelector()
            .Channel(AllMarketsFilter.Name)
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIs(nameof(Market)),
                "AllMarkets_OneShot");

    public static SyncChannelConfiguration AllBuyerRegistrationsOneShotConfiguration => ReplicationSelector
            .ChannelSelector()
            .Channel(AllBuyerRegistrationsFilter.Name)
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIs(nameof(BuyerRegistration)),
                "AllBuyerRegistrations_OneShot");

    /// <summary>
    /// Accepts two document types, ConfigurationItem and ERate, from a single channel.
    /// </summary>
    public static SyncChannelConfiguration ContinuousConfigurationItemsConfiguration => ReplicationSelector
            .ChannelSelector()
            .Channel(ConfigurationItemsFilter.Name)
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIsOneOf(nameof(ConfigurationItem), nameof(ERate)),
                "ConfigurationItems_Continuous");

    /// <summary>
    /// For market 42 the name is PublicMarketDetails_42_OneShot, and the channel name comes from
    /// the filter's query helper with the same id.
    /// </summary>
    public static SyncChannelConfiguration GetOneShotPublicMarketDetailsConfiguration(int marketId) => ReplicationSelector
            .ChannelSelector()
            .Channel(PublicMarketDetailsFilter.GetNameWithQuery(marketId))
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIsOneOf(nameof(BuyerMarket), nameof(Location), nameof(LocationWithParkingInstructions), nameof(Vendor), nameof(VendorMarket), nameof(VendorStatus), nameof(ProductType)),
                $"PublicMarketDetails_{marketId}_OneShot",
                Defaults.Replicator.MemoryOnlyDocumentIDs);

    public static SyncChannelConfiguration ContinuousBuyerBlobPhotosConfiguration => ReplicationSelector
            .ChannelSelector()
            .Channel(BuyerBlobPhotosFilter.Name)
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIs(nameof(BlobPhoto)),
                "BuyerBlobPhotos_Continuous",
                Defaults.Replicator.FilesOnlyDocumentIDs);

    /// <summary>
    /// The tuple holds the profile, then the market: ("p1", 7) gives BuyerMarket_p1_7_OneShot.
    /// </summary>
    public static SyncChannelConfiguration GetOneShotBuyerMarketConfiguration(Tuple<string, int> profileAndMarketId) => ReplicationSelector
            .ChannelSelector()
            .Channel(BuyerMarketFilter.GetNameWithQuery(profileAndMarketId))
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIsOneOf(nameof(BuyerStall), nameof(BuyerShoppingTrip)),
                $"BuyerMarket_{profileAndMarketId.Item1}_{profileAndMarketId.Item2}_OneShot",
                Defaults.Replicator.MemoryOnlyDocumentIDs);

    /// <summary>
    /// Returns two configurations that are started and stopped as a pair: stalls and shopping trips
    /// on the buyer-market channel, and blob photos on a second channel with FilesOnlyDocumentIDs.
    /// The first differs from the one-shot buyer-market configuration only in its name suffix.
    /// </summary>
    public static SyncChannelConfiguration[] GetContinuousBuyerMarketConfigurations(Tuple<string, int> profileAndMarketId) => [
        ReplicationSelector
            .ChannelSelector()
            .Channel(BuyerMarketFilter.GetNameWithQuery(profileAndMarketId))
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIsOneOf(nameof(BuyerStall), nameof(BuyerShoppingTrip)),
                $"BuyerMarket_{profileAndMarketId.Item1}_{profileAndMarketId.Item2}_Continuous",
                Defaults.Replicator.MemoryOnlyDocumentIDs),
        ReplicationSelector
            .ChannelSelector()
            .Channels($"{ProfileBuyerMarketStallBlobPhotosFilter.GetNameWithQuery(profileAndMarketId)}")
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIs(nameof(BlobPhoto)),
                $"BuyerMarket_{profileAndMarketId.Item1}_{profileAndMarketId.Item2}_BlobPhotos_Continuous",
                Defaults.Replicator.FilesOnlyDocumentIDs),
    ];

    public static SyncChannelConfiguration GetOneShotBlobPhotoConfiguration(string blobPhotoId) => ReplicationSelector
            .ChannelSelector()
            .Channel(BlobPhotoIdFilter.GetNameWithQuery(blobPhotoId))
            .Configuration(
                SyncDirectionSelector.Pull,
                TypeSelector.Db.TypeIs(nameof(BlobPhoto)),
                $"BlobPhoto_{blobPhotoId}_OneShot",
                Defaults.Replicator.FilesOnlyDocumentIDs);

    /// <summary>
    /// Copies the activity, the completed and total counts and the error from the replicator
    /// status, then attaches the configuration and cancellation flag that the caller supplies.
    /// </summary>
    public static SyncStatus ToSyncStatus(ReplicatorStatus status, SyncChannelConfiguration configuration, bool cancelled)
    {
        return new SyncStatus(status.Activity, status.Progress.CompletedCount, status.Progress.TotalCount, status.Error, configuration, cancelled);
    }
}

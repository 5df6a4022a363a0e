/*
 * Converts the library's sync channel configuration into the application-layer model by copying
 * its service id, scope, channel and collection names, so callers above this layer never handle
 * the library type.
 */
using Extensions.CouchbaseLite.Configuration;

namespace OblaDor.Maui.Infrastructure.Data.Extensions;

public static class SyncChannelConfigurationExtensions
{
    public static Application.Models.SyncChannelConfiguration ToAppSyncChannelConfiguration(
        this SyncChannelConfiguration syncChannelConfiguration)
    {
        return new Application.Models.SyncChannelConfiguration
        {
            SyncServiceId = syncChannelConfiguration.SyncServiceId,
            Scope = syncChannelConfiguration.Scope,
            Channel = syncChannelConfiguration.Channel,
            CollectionNames = syncChannelConfiguration.CollectionNames,
        };
    }
}

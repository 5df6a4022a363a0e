using Couchbase.Lite.Sync;

namespace Extensions.CouchbaseLite.Extensions;

internal static class ReplicatorConfigurationExtensions
{
    /// <summary>
    /// Type, continuity and each collection with its channels, e.g.
    /// "{PushAndPull continuous:True [market.brands[42]]}".
    /// </summary>
    public static string ToDebugString(this ReplicatorConfiguration replicatorConfiguration)
    {
        var collections = replicatorConfiguration.Collections.ToDebugString(c =>
            $"{c.Scope.Name}.{c.Name}{replicatorConfiguration.GetCollectionConfig(c)?.Channels.ToDebugString()}");

        return $"{{{replicatorConfiguration.ReplicatorType} continuous:{replicatorConfiguration.Continuous} {collections}}}";
    }
}

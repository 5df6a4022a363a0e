namespace OblaDor.Maui.Application.Models;

/// <summary>
/// The replication a sync status belongs to: sync service, scope, channel and collections.
/// </summary>
public class SyncChannelConfiguration
{
    public string SyncServiceId { get; set; } = string.Empty;
    public string Scope { get; set; } = string.Empty;
    public string Channel { get; set; } = string.Empty;
    public IList<string> CollectionNames { get; set; } = new List<string>();

    public override bool Equals(object? obj) =>
        obj is SyncChannelConfiguration other && SyncServiceId == other.SyncServiceId && Scope == other.Scope
        && Channel == other.Channel && CollectionNames.SequenceEqual(other.CollectionNames);

    public override int GetHashCode() => HashCode.Combine(SyncServiceId, Scope, Channel);
}

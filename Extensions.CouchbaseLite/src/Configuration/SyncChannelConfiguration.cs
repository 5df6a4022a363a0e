namespace Extensions.CouchbaseLite.Configuration;

/// <summary>
/// A channel of one sync service for some of its collections. Two configurations are equal when
/// service id, scope, channel and the collection names in order are equal.
/// </summary>
public class SyncChannelConfiguration {
    public string SyncServiceId { get; set; } = string.Empty;

    public string Scope { get; set; } = string.Empty;

    public string Channel { get; set; } = string.Empty;

    public IList<string> CollectionNames { get; } = new List<string>();

    public override bool Equals(object? obj) =>
        obj is SyncChannelConfiguration other &&
        SyncServiceId == other.SyncServiceId &&
        Scope == other.Scope &&
        Channel == other.Channel &&
        CollectionNames.SequenceEqual(other.CollectionNames);

    public override int GetHashCode() => HashCode.Combine(SyncServiceId, Scope, Channel);
}

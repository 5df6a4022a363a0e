using Couchbase.Lite.Sync;

namespace Extensions.CouchbaseLite.Configuration;

/// <summary>
/// One sync service: a replicator to the endpoint for the configured scope and collections. Zero
/// seconds leave the heartbeat and the wait between attempts at the couchbase lite defaults.
/// </summary>
public class DataSyncConfiguration {
    public string Id { get; set; } = string.Empty;

    public string EndpointUrl { get; set; } = string.Empty;

    public string ScopeName { get; set; } = string.Empty;

    public List<string> CollectionNames { get; set; } = [];

    public AuthenticationType AuthenticationType { get; set; }

    public string Username { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;

    public bool IsContinuous { get; set; }

    public ReplicatorType ReplicatorType { get; set; }

    public string PinnedCertificateName { get; set; } = string.Empty;

    public int HeartbeatSeconds { get; set; }

    public int MaxAttempts { get; set; }

    public int MaxAttemptsWaitTimeSeconds { get; set; }
}

using Couchbase.Lite.Logging;

namespace Extensions.CouchbaseLite.Configuration;

/// <summary>
/// The data source settings, bound from the "DataSourceConfiguration" section: the database with
/// its entities, the sync services, and the couchbase lite log sinks.
/// </summary>
public class DataSourceConfiguration {
    public DatabaseConfiguration DatabaseConfiguration { get; set; } = new();

    public List<DataSyncConfiguration> SyncConfigurations { get; set; } = [];

    public LogLevel LogLevel { get; set; } = LogLevel.Warning;

    public LogFileConfiguration LogFileConfiguration { get; set; } = new();
}

/// <summary>
/// The couchbase lite file log sink; an empty Path means the platform default directory.
/// </summary>
public class LogFileConfiguration {
    public bool Enable { get; set; }

    public string Path { get; set; } = string.Empty;

    public int MaxKeptFiles { get; set; }

    public long MaxSize { get; set; }
}

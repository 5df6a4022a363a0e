namespace Extensions.CouchbaseLite.Configuration;

/// <summary>
/// The database name, one entity per collection, and the assembly-qualified names of the data model
/// types that can be deserialized from query results.
/// </summary>
public class DatabaseConfiguration {
    public string Name { get; set; } = string.Empty;

    public List<DatabaseEntity> Entities { get; set; } = [];

    public List<string> DeserializableDataModelTypes { get; set; } = [];
}

/// <summary>
/// A collection and the data entity type stored in it. EntityType is resolved from the
/// assembly-qualified EntityTypeString on every read.
/// </summary>
public class DatabaseEntity {
    public string Name { get; set; } = string.Empty;

    public string Scope { get; set; } = string.Empty;

    public string EntityTypeString { get; set; } = string.Empty;

    public Type EntityType => Type.GetType(EntityTypeString)!;

    public List<DatabaseEntityIndex> Indexes { get; set; } = [];

    public bool PurgeSoftDeletedData { get; set; }
}

/// <summary>
/// One composite value index over the listed properties, in order.
/// </summary>
public class DatabaseEntityIndex {
    public string Name { get; set; } = string.Empty;

    public List<string> PropertyNames { get; set; } = [];
}

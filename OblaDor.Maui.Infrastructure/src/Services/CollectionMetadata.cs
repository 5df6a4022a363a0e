/*
 * Holds a collection's name, scope and purge flag, and builds alias strings for it by appending a
 * fixed suffix to the name.
 */
namespace OblaDor.Maui.Infrastructure.Services;

public class CollectionMetadata {
    public CollectionMetadata(string name, string scope, bool purgeSoftDeletedData) {
        Name = name;
        Scope = scope;
        PurgeSoftDeletedData = purgeSoftDeletedData;
    }

    public string Name { get; }
    public string Scope { get; }
    public bool PurgeSoftDeletedData { get; }
    /// <summary>
    /// For example, with Name "Task" this gives "TaskId" and ExistsAlias gives "TaskExists".
    /// </summary>
    public string IdAlias => $"{Name}Id";
    public string ExpirationAlias => $"{Name}Expiration";
    public string SequenceAlias => $"{Name}Sequence";
    public string RevisionIdAlias => $"{Name}RevisionId";
    public string IsDeletedAlias => $"{Name}IsDeleted";
    public string ExistsAlias => $"{Name}Exists";
}

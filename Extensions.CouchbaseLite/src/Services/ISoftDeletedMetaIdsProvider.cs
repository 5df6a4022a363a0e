using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Interface containing the base functionality of a provider class that produces metaId lists for documents flagged as soft-deleted
/// </summary>
internal interface ISoftDeletedMetaIdsProvider {
    /// <summary>
    /// Gets the list of soft deleted document metaIds
    /// </summary>
    /// <param name="dataEntity">The document data entity type</param>
    /// <returns>The list of metaIds</returns>
    string[] GetSoftDeletedDocumentMetaIds<TDataEntity>(TDataEntity dataEntity) where TDataEntity : IDataEntityReadOnly;
}

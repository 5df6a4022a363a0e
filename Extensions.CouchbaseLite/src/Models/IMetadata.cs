using Couchbase.Lite;

namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// Interface containing the fields of data driven by the datasource instead of the controlling code
/// </summary>
public interface IMetadata {
    /// <summary>
    /// Get/Set the id system parameter of a couchbase lite mainMutableDocument
    /// </summary>
    string MetaId { get; set; }

    /// <summary>
    /// Get/Set the expiration of a couchbase lite mainMutableDocument
    /// </summary>
    DateTimeOffset? MetaExpiration { get; set; }

    /// <summary>
    /// Get/Set the revision sequence of a couchbase lite mainMutableDocument
    /// </summary>
    long? MetaSequence { get; set; }

    /// <summary>
    /// Get/Set the record deleted flag of a couchbase lite mainMutableDocument
    /// </summary>
    bool? MetaIsDeleted { get; set; }

    /// <summary>
    /// Get/Set the revision id of a couchbase lite mainMutableDocument
    /// </summary>
    string? MetaRevisionId { get; set; }
}

namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// Interface of datasource user tracking and date tracking confirmation
/// </summary>
public interface IAuditable {
    /// <summary>
    /// Get/Set the created by value
    /// </summary>
    string? createdBy { get; set; }

    /// <summary>
    /// Get/Set the created on value
    /// </summary>
    DateTimeOffset? createdOn { get; set; }

    /// <summary>
    /// Get/Set the deleted by value
    /// </summary>
    string? deletedBy { get; set; }

    /// <summary>
    /// Get/Set the deleted on value
    /// </summary>
    DateTimeOffset? deletedOn { get; set; }

    /// <summary>
    /// Get/Set the modified by value
    /// </summary>
    string? modifiedBy { get; set; }

    /// <summary>
    /// Get/Set the modifies on value
    /// </summary>
    DateTimeOffset? modifiedOn { get; set; }
}

/*
 * Metadata fields for id, expiration, sequence, deletion and revision. Every property is nullable,
 * so code that reads them must handle null.
 */
namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IMetadata
{
    string? MetaId { get; set; }
    DateTimeOffset? MetaExpiration { get; set; }
    long? MetaSequence { get; set; }
    bool? MetaIsDeleted { get; set; }
    string? MetaRevisionId { get; set; }
}

namespace OblaDor.Maui.Application.Interfaces.Data;

/// <summary>
/// A stored entity the app reads: deserializable, with metadata and audit fields.
/// </summary>
public interface IDataEntityReadOnly : IDataDeserializable, IMetadata, IAuditable
{
}

namespace OblaDor.Maui.Application.Interfaces.Data;

/// <summary>
/// A stored entity the app also writes.
/// </summary>
public interface IDataEntityReadWrite : IDataEntityReadOnly, IDataSerializable
{
}

namespace OblaDor.Maui.Application.Interfaces.Data;

/// <summary>
/// A stored entity.
/// </summary>
public interface IDataEntity : IDataEntityReadOnly
{
}

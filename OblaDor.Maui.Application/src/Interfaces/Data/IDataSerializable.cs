/*
 * Adds dictionary serialization to IDataDeserializable, giving a two-way mapping to named values.
 */
namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IDataSerializable : IDataDeserializable
{
    IDictionary<string, object> Serialize();
}

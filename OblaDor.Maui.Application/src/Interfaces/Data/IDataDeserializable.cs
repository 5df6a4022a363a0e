/*
 * Builds an object from a row of named column values and returns the result typed as this
 * interface.
 */
namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IDataDeserializable
{
    IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row);
}

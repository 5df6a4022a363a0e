/*
 * Data models build themselves from raw results with help from an IDataEntityDeserializer.
 */
namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IDataModelDeserializable
{
    IDataModelDeserializable Deserialize(
        IEnumerable<object> results,
        IDataEntityDeserializer dataEntityDeserializer);
}

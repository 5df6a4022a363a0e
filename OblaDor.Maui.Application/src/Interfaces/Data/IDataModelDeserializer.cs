/*
 * Generic entry point that turns raw query results into a requested IDataModelDeserializable type.
 */
namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IDataModelDeserializer
{
    TDataModelDeserializable DeserializeDataModel<
        TDataModelDeserializable>(
        IEnumerable<object> results)
        where TDataModelDeserializable : class, IDataModelDeserializable;
}

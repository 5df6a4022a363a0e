/*
 * Turns raw query results into a read-only data entity of the requested type, or only reports
 * whether such an entity is present in them.
 */
namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IDataEntityDeserializer
{
    TDataEntityReadOnly DeserializeDataEntity<TDataEntityReadOnly>(
        IEnumerable<object> results)
        where TDataEntityReadOnly : class, IDataEntityReadOnly;

    bool DeserializeDataEntityExists<TDataEntityReadOnly>(
        IEnumerable<object> results)
        where TDataEntityReadOnly : class, IDataEntityReadOnly;
}

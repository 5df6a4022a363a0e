/*
 * Turns dynamic query result rows into data models or read-only data entities. The constructor
 * resolves one instance for each configured type name from the service provider and caches it by
 * type. DeserializeDataModel looks up that cached instance and lets it deserialize the rows,
 * passing this object along so it can call back into DeserializeDataEntity. Entity reads and
 * existence checks instead go through the data source's deserializer and data manager. Every
 * public method first converts the results with AsCbLiteResult.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Infrastructure.Data.Configuration;
using OblaDor.Maui.Infrastructure.Exceptions;
using OblaDor.Maui.Infrastructure.Extensions;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.DependencyInjection;
using CbDataEntityReadOnly = Extensions.CouchbaseLite.Models.IDataEntityReadOnly;

namespace OblaDor.Maui.Infrastructure.Services;

public class DataModelDeserializer : IDataModelDeserializer, IDataEntityDeserializer
{
    private readonly IDataSource _dataSource;
    /// <summary>
    /// Filled only in the constructor. Each key is the configured type, which may be an interface,
    /// and the one resolved instance is reused by every later call.
    /// </summary>
    private readonly Dictionary<Type, IDataModelDeserializable> _dataModelInstancesByType;

    public DataModelDeserializer(
        IDataSource dataSource,
        DataModelConfiguration dataModelConfiguration,
        IServiceProvider serviceProvider)
    {
        _dataSource = dataSource;
        _dataModelInstancesByType = new Dictionary<Type, IDataModelDeserializable>();

        foreach (var dataModelTypeFullName in dataModelConfiguration.DeserializableDataModelTypes) {
            // Type.GetType returns null for a name it cannot find, and that makes construction
            // fail.
            var type = Type.GetType(dataModelTypeFullName);
            if (type == null)
                throw new DataSourceException("Could not parse type: " + dataModelTypeFullName);

            // Add would throw on a repeated key, so this check reports the duplicate as a
            // configuration error instead.
            if (_dataModelInstancesByType.ContainsKey(type))
                throw new DataSourceException(
                    $"Invalid database configuration: duplicate deserializable data model type: {dataModelTypeFullName}.");

            var newDataModel = serviceProvider.GetRequiredService(type);

            // The first case rejects an object that lacks the deserializable interface. The second
            // rejects a resolved object that is not of the configured type.
            switch (newDataModel) {
                case not IDataModelDeserializable:
                    throw new DataSourceException(
                        $"The configured deserializable data model type: {dataModelTypeFullName} did not implement {nameof(IDataModelDeserializable)}.");
                case var concrete when !type.IsAssignableFrom(concrete.GetType()):
                    throw new DataSourceException(
                        $"The resolved concrete object (class: {concrete.GetType().FullName}) does not implement the expected interface: {type.FullName}.");
            }

            _dataModelInstancesByType.Add(type, (IDataModelDeserializable) newDataModel);
        }
    }

    public TDataModelDeserializable DeserializeDataModel<TDataModelDeserializable>(IEnumerable<dynamic> results)
        where TDataModelDeserializable : class, IDataModelDeserializable
    {
        ArgumentNullException.ThrowIfNull(results, nameof(results));
        var cbLiteResults = results.AsCbLiteResult();

        // The lookup uses the exact type argument, so asking for a base or derived type of a
        // configured type throws here.
        if (!_dataModelInstancesByType.TryGetValue(typeof(TDataModelDeserializable),
                out var dataSerializable))
            throw new DataSourceException("Could not get type: " +
                                          typeof(TDataModelDeserializable).ToFullName() +
                                          " - did you add it to the configuration?");

        // A null result and a result that is not of the requested type both become null through
        // the as cast, and both throw below rather than being returned.
        var generic = dataSerializable.Deserialize(cbLiteResults, this) as TDataModelDeserializable;

        if (generic == null)
            throw new DataSourceException("Failed to parse data serializable: " +
                                          typeof(TDataModelDeserializable).ToFullName() + ".");

        return generic;
    }

    /// <summary>
    /// Unlike DeserializeDataModel, this method returns null when the cast fails instead of
    /// throwing.
    /// </summary>
    public TDataEntityReadOnly? DeserializeDataEntity<TDataEntityReadOnly>(IEnumerable<dynamic> results)
        where TDataEntityReadOnly : class, IDataEntityReadOnly
    {
        ArgumentNullException.ThrowIfNull(results, nameof(results));
        var cbLiteResults = results.AsCbLiteResult();
        // Because this is typed as dynamic, the call below is bound at run time against the
        // arguments' actual types.
        dynamic dataEntityReadOnly = GetCbReadOnly<TDataEntityReadOnly>();
        return _dataSource.DataDeserializer.DeserializeDataEntity(cbLiteResults,
            dataEntityReadOnly) as TDataEntityReadOnly;
    }

    public bool DeserializeDataEntityExists<TDataEntityReadOnly>(IEnumerable<dynamic> results)
        where TDataEntityReadOnly : class, IDataEntityReadOnly
    {
        ArgumentNullException.ThrowIfNull(results, nameof(results));
        var cbLiteResults = results.AsCbLiteResult();
        dynamic dataEntityReadOnly = GetCbReadOnly<TDataEntityReadOnly>();

        // The metadata supplies the name of the boolean column to read. For a collection named
        // Task, that column is "TaskExists".
        var collectionMetadata = _dataSource.DataManager.GetCollectionMetadata(dataEntityReadOnly);
        // collectionMetadata comes from a dynamic call, so this expression is dynamic as well and
        // is cast back to bool.
        return (bool)cbLiteResults.GetBoolean(collectionMetadata.ExistsAlias);
    }

    private CbDataEntityReadOnly GetCbReadOnly<TDataEntityReadOnly>()
        where TDataEntityReadOnly : class, IDataEntityReadOnly
    {
        var dataEntityReadOnly = _dataSource.DataManager.GetDataEntity<TDataEntityReadOnly>();
        return dataEntityReadOnly;
    }
}

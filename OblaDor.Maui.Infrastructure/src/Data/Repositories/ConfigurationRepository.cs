/*
 * Reads configuration items from the Couchbase Lite database through the keyed data source's query
 * helper. One method builds a query for every entry not marked deleted and hands it, with the
 * database name and deserializer, to a deserializing collection. The other selects only the value
 * property of the entry whose document id matches and executes that query at once. Both log the
 * query plan first, and the single-value lookup throws when the id matches more than one row.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Logging;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

public class ConfigurationRepository : IConfigurationRepository
{
    private readonly IDataSource _dataSource;
    private readonly IDataModelDeserializer _dataModelDeserializer;
    private readonly ILogger<ConfigurationRepository> _logger;

    /// <summary>
    /// The data source is the one registered under the CouchbaseLiteDatabase key; its QueryHelper
    /// supplies the collection, select list and deleted filter, and its DataManager supplies the
    /// database name.
    /// </summary>
    public ConfigurationRepository(
        [FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource,
        IDataModelDeserializer dataModelDeserializer, ILogger<ConfigurationRepository> logger)
    {
        _dataSource = dataSource;
        _dataModelDeserializer = dataModelDeserializer;
        _logger = logger;
    }

    public IEnumerable<IConfigurationItemDataModel> GetConfigurationItems()
    {
        var _query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<ConfigurationItemEntity>())
            .From(_dataSource.QueryHelper.GetDataSource<ConfigurationItemEntity>())
            .Where(_dataSource.QueryHelper.GetIsNotDeletedExpression<ConfigurationItemEntity>());

        _logger.LogAnonymousQuerying("GetConfigurationItems", _query.Explain());

        return new CbLiteDeserializingCollection<IConfigurationItemDataModel>(_dataSource.DataManager.DatabaseName,
            "GetConfigurationItems", _query, _dataModelDeserializer, _logger);
    }

    public string GetConfigurationValue(string id)
    {
        var _query =
            QueryBuilder.Select(SelectResult.Property("value"))
                .From(_dataSource.QueryHelper.GetDataSource<ConfigurationItemEntity>())
                .Where(_dataSource.QueryHelper.GetIsNotDeletedExpression<ConfigurationItemEntity>()
                .And(_dataSource.QueryHelper.GetMetaIdExpression<ConfigurationItemEntity>().EqualTo(Expression.String(id))));

        _logger.LogAnonymousQuerying("GetConfigurationValue", _query.Explain());

        // Runs the query here and materialises every row into one list, so Count and
        // FirstOrDefault below read the same rows instead of running the query again.
        var _results = _query.Execute().AllResults();

        if (_results.Count() > 1) // Should never be more than 1
        {
            throw new InvalidDataException("Found multiple ConfigurationItems with id: " + id);
        }

        // When no entry matches, the result is null rather than an exception.
        return _results.FirstOrDefault()?.GetString("value");
    }
}

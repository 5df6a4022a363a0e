/*
 * Builds the Couchbase Lite query for the filters that belong to one market and returns them as a
 * deserializing collection over that query.
 */
using System.Collections.Generic;
using System.Linq;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Entities;
using Couchbase.Lite.Query;
using Microsoft.Extensions.Logging;
using Couchbase.Lite;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.DependencyInjection;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

public class FilterRepository : IFilterRepository
{
    private readonly IDataSource dataSource;
    private readonly IDataModelDeserializer _dataModelDeserializer;
    private readonly IExceptionHandlerService exceptionHandlerService;
    private readonly ILogger<FilterRepository> logger;

    /// <summary>
    /// Takes the data source registered under the CouchbaseLiteDatabase key; the deserializer and
    /// logger are passed on to each collection that GetFilters creates.
    /// </summary>
    public FilterRepository([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource,
        IDataModelDeserializer dataModelDeserializer, ILogger<FilterRepository> logger)
    {
        this.dataSource = dataSource;
        _dataModelDeserializer = dataModelDeserializer;
        this.logger = logger;
    }

    public IEnumerable<IFilterDataModel> GetFilters(int marketId)
    {
        // The only condition is integer equality on the marketId property, so marketId 3 matches
        // documents whose marketId holds the number 3; this method never executes the query.
        var _query = QueryBuilder.Select(dataSource.QueryHelper.GetSelectResults<FilterEntity>())
            .From(dataSource.QueryHelper.GetDataSource<FilterEntity>())
            .Where(dataSource.QueryHelper.GetPropertyExpression<FilterEntity>("marketId").EqualTo(Expression.Int(marketId)));

        // The label GetFilters goes into the collection alongside the database name, and the query
        // itself is passed in unexecuted.
        return new CbLiteDeserializingCollection<IFilterDataModel>(dataSource.DataManager.DatabaseName, "GetFilters",
            _query, _dataModelDeserializer, logger);
    }
}

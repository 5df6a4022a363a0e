/*
 * Fetches the content blocks for one area of one market, in display order, from Couchbase Lite on
 * behalf of a given user. A single query combines three conditions, is logged with the user's id
 * and its plan, and is wrapped in a deserializing collection instead of being executed here.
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

public class MarketContentBlockRepository : IMarketContentBlockRepository
{
    private readonly IDataSource _dataSource;
    private readonly IDataModelDeserializer _dataModelDeserializer;
    private readonly ILogger<MarketContentBlockRepository> _logger;

    public MarketContentBlockRepository(
        [FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource,
        IDataModelDeserializer dataModelDeserializer, ILogger<MarketContentBlockRepository> logger)
    {
        _dataSource = dataSource;
        _dataModelDeserializer = dataModelDeserializer;
        _logger = logger;
    }

    /// <summary>
    /// user must not be null, since its Id is read for logging, and area is compared as an exact
    /// string.
    /// </summary>
    public IEnumerable<IMarketContentBlockDataModel> GetMarketContentBlockItems(User user, int marketId, string area)
    {
        // A block is included only when its marketId equals the given number, its area equals the
        // given string and it is not marked deleted. For marketId 2 and area "home", a deleted
        // block or a block in area "footer" is left out. Results are sorted by sortOrder
        // ascending, so 1 comes before 5.
        var _query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketContentBlockEntity>())
            .From(_dataSource.QueryHelper.GetDataSource<MarketContentBlockEntity>())
            .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketContentBlockEntity>("marketId")
                .EqualTo(Expression.Int(marketId))
                .And(_dataSource.QueryHelper.GetPropertyExpression<MarketContentBlockEntity>("area")
                .EqualTo(Expression.String(area)))
                .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketContentBlockEntity>()))
            .OrderBy(Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketContentBlockEntity>("sortOrder")).Ascending());

        // Unlike the anonymous logging in the configuration lookup, this ties the query plan to
        // the requesting user's id.
        _logger.LogUserQuerying("GetMarketContentBlockItems", user.Id, _query.Explain());
                
        return new CbLiteDeserializingCollection<IMarketContentBlockDataModel>(_dataSource.DataManager.DatabaseName,
            "GetMarketContentBlockItems", _query, _dataModelDeserializer, _logger);
    }
}

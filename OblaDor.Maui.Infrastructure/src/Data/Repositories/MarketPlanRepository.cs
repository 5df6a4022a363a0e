/*
 * Stores and queries market plans and their items in a Couchbase Lite data source. Single-record
 * saves and deletes go through the data source's DataManager, and each is then confirmed by
 * reading the document back by id. Lookups that must match a single record build a query, run it
 * at once and treat more than one hit as invalid data. The list queries join items to exhibitors
 * and activities and group by item id. They are not run here but handed to a
 * CbLiteDeserializingCollection together with the shared data-model deserializer and logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Data.Mappers;
using OblaDor.Maui.Infrastructure.Data.Models;
using OblaDor.Maui.Infrastructure.Exceptions;
using OblaDor.Maui.Infrastructure.Logging;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using IDataSource = global::Extensions.CouchbaseLite.Services.IDataSource;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

/// <summary>
/// Repository over the keyed "CouchbaseLiteDatabase" data source. Entity reads go through the data
/// source's own deserializer, while multi-row list results use the injected IDataModelDeserializer.
/// </summary>
public class MarketPlanRepository(
    [FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource,
    IDataModelDeserializer dataModelDeserializer,
    ILogger<MarketPlanRepository> logger)
    : IMarketPlanRepository
{
    private readonly IDataSource _dataSource = dataSource;
    private readonly IDataModelDeserializer _dataModelDeserializer = dataModelDeserializer;
    private readonly ILogger<MarketPlanRepository> _logger = logger;

    public MarketPlan SaveMarketPlan(MarketPlan marketPlan)
    {
        // Only MetaId, marketId and profileId are copied into the entity, so no other MarketPlan
        // data is written by this save.
        string metaId = _dataSource.DataManager.Save<MarketPlanEntity>(new MarketPlanEntity
        {
            MetaId = marketPlan.MetaId,
            marketId = marketPlan.marketId,
            profileId = marketPlan.profileId
        });
        // The document is read back under the id returned by Save, so the caller gets what the
        // data source now holds rather than the object passed in; a null read turns into a
        // DataSourceException.
        MarketPlanEntity? updatedMarketPlanEntity = _dataSource.Get<MarketPlanEntity>(metaId);
        return updatedMarketPlanEntity ?? throw new DataSourceException("Failed to retrieve MarketPlanItem after saving it.");
    }

    /// <summary>
    /// Matches on exact profileId and marketId, skipping records that the helper's not-deleted
    /// filter excludes. Returns null when there is no match and throws when there are several.
    /// </summary>
    public MarketPlan? GetMarketPlan(string profileId, int marketId)
    {
        IWhere query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketPlanEntity>())
            .From(_dataSource.QueryHelper.GetDataSource<MarketPlanEntity>())
            .Where((_dataSource.QueryHelper.GetPropertyExpression<MarketPlanEntity>(nameof(MarketPlanEntity.profileId)).EqualTo(Expression.String(profileId)))
            .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanEntity>(nameof(MarketPlanEntity.marketId)).EqualTo(Expression.Int(marketId))
                .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanEntity>(false))));

        var queryResults = query.Execute().AllResults();
        // Zero or one row is the expected result; two or more rows for the same profile and market
        // means the stored data is inconsistent, so this throws InvalidDataException instead of
        // picking one.
        if (queryResults.Count() > 1)
        {
            throw new InvalidDataException($"Found multiple MarketPlans with profileId: {profileId}, marketId: {marketId}");
        }

        var result = queryResults.FirstOrDefault();
        if (result is null)
        {
            return null;
        }

        return _dataSource.DataDeserializer.DeserializeDataEntity<MarketPlanEntity>(result);
    }

    public MarketPlanItem SaveMarketPlanItem(MarketPlanItem marketPlanItem)
    {
        // The domain item is mapped to its storage entity first, because the DataManager saves
        // entities only.
        MarketPlanItemEntity marketPlanItemEntity = marketPlanItem.ToEntity();
        string metaId = _dataSource.DataManager.Save<MarketPlanItemEntity>(marketPlanItemEntity);

        // The item is re-read by the id that Save returned, so ids or fields set during the save
        // reach the caller; a missing document raises DataSourceException.
        MarketPlanItemEntity? updatedMarketPlanItemEntity = _dataSource.Get<MarketPlanItemEntity>(metaId);
        return updatedMarketPlanItemEntity ?? throw new DataSourceException("Failed to retrieve MarketPlanItem after saving it.");
    }

    public MarketPlanItem? GetMarketPlanItem(string marketPlanItemId)
    {
        // A direct lookup by document id with no not-deleted filter; the entity is returned as the
        // MarketPlanItem, or null when Get finds nothing.
        MarketPlanItemEntity? marketPlanItemEntity = _dataSource.Get<MarketPlanItemEntity>(marketPlanItemId);
        if (marketPlanItemEntity is null)
        {
            return null;
        }
        return marketPlanItemEntity;
    }

    /// <summary>
    /// Matches profileId, marketId and exhibitor_id exactly (profileId is case-sensitive here)
    /// among non-deleted items. It has the same zero-or-one contract as GetMarketPlan: null for no
    /// row, InvalidDataException for several.
    /// </summary>
    public MarketPlanItem? GetMarketPlanItem(string profileId, int marketId, string exhibitorId)
    {
        IWhere query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity>())
            .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
            .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.profileId)).EqualTo(Expression.String(profileId))
            .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.marketId)).EqualTo(Expression.Int(marketId))
                .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.exhibitor_id)).EqualTo(Expression.String(exhibitorId))))
            .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false)));

        var queryResults = query.Execute().AllResults();
        if (queryResults.Count() > 1)
        {
            throw new InvalidDataException($"Found multiple MarketPlanItems with profileId: {profileId}, marketId: {marketId}, exhibitorId: {exhibitorId}");
        }

        var result = queryResults.FirstOrDefault();
        if (result is null)
        {
            return null;
        }

        return _dataSource.DataDeserializer.DeserializeDataEntity<MarketPlanItemEntity>(result);
    }

    /// <summary>
    /// Builds the short list for the market plan card: at most five of the user's non-deleted items
    /// in the given market. Items with a schedule come first, ordered by schedule.dateTime. The
    /// query is logged with its plan and returned unexecuted inside a deserializing collection.
    /// </summary>
    public IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanCardItems(User user, int marketId)
    {
        ArgumentNullException.ThrowIfNull(user);

        var selectResultsList = new List<ISelectResult>();
        // The select list holds the item and exhibitor columns plus the helper's exists column for
        // activities; the deserializer reads all of these from each row.
        selectResultsList.AddRange(_dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity, ExhibitorEntity>());
        selectResultsList.Add(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>());

        // profileId is upper-cased on both sides, so an item stored as "abc" still matches a user
        // id of "ABC".
        var whereExpression = _dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.marketId)).EqualTo(Expression.Int(marketId))
            .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.profileId))).EqualTo(Expression.String(user.Id.ToUpper())))
            .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false));

        // The inner join drops items whose exhibitor document is missing or deleted. The left
        // outer join keeps items that have no activity, and grouping by item id folds the extra
        // rows from several activities into one row per item.
        ILimit query = QueryBuilder.Select([.. selectResultsList])
            .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
            .Join(
                Join.InnerJoin(_dataSource.QueryHelper.GetDataSource<ExhibitorEntity>())
                    .On(
                        _dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>().EqualTo(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.exhibitor_id)))
                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false))),
                    Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
                    .On(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.marketPlanItem_id)).EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(false)))
            )
            .Where(whereExpression)
            .GroupBy(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
            .OrderBy(Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.schedule)).IsNotValued()).Ascending(),
                Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}")).Ascending())
            .Limit(Expression.Int(5));

        // The query plan from Explain is logged with the user id before the query is handed off.
        _logger.LogUserQuerying(nameof(GetMarketPlanCardItems), user.Id, query.Explain());

        return new CbLiteDeserializingCollection<IMarketPlanTabItemDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetMarketPlanCardItems), query, _dataModelDeserializer, _logger);
    }

    /// <summary>
    /// Returns the user's items in a market whose exhibitor name contains the filter, ignoring
    /// case, optionally limited to one calendar day. The sort type chooses the first ordering key,
    /// and the query runs only when the returned collection is read.
    /// </summary>
    public IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanTabItems(User user, int marketId, string exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null)
    {
        // Both the name and the filter are upper-cased, so the filter "ab" becomes the pattern
        // "%AB%" and matches "Fabric". An empty filter gives "%%", which matches any name.
        IExpression whereExpression = _dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.marketId))
            .EqualTo(Expression.Int(marketId))
            .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.profileId))).EqualTo(Expression.String(user.Id.ToUpper())))
            .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>(nameof(ExhibitorEntity.name))).Like(Expression.String("%" + exhibitorNameFilter.ToUpper() + "%")))
            .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false));

        // With a date given, only items with a schedule whose dateTime lies in [that day's
        // midnight, next midnight) are kept. Both bounds are "o" round-trip strings built from the
        // offset's Date, so the match is a string comparison against the stored dateTime.
        if (dateTimeOffset.HasValue)
        {
            whereExpression =
                whereExpression
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.schedule)).IsValued())
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}").IsValued())
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}")
                            .GreaterThanOrEqualTo(Expression.String(dateTimeOffset.Value.Date.ToString("o"))))
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}")
                        .LessThan(Expression.String(dateTimeOffset.Value.Date.AddDays(1).ToString("o"))));
        }

        // ExhibitorNameAscending sorts by exhibitor name A to Z; every other sort type falls back
        // to newest createdOn first.
        var orderByName = sortType.Equals(MarketPlanSortType.ExhibitorNameAscending) ? Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>(nameof(ExhibitorEntity.name))).Ascending() : Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.createdOn))).Descending();

        var selectResultsList = new List<ISelectResult>();
        selectResultsList.AddRange(_dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity, ExhibitorEntity>());
        selectResultsList.Add(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>());

        // This uses the same joins, grouping and schedule tie-break ordering as the card query,
        // but with the chosen sort key in front and no row limit.
        IOrderBy query = QueryBuilder.Select([.. selectResultsList])
            .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
            .Join(
                Join.InnerJoin(_dataSource.QueryHelper.GetDataSource<ExhibitorEntity>())
                    .On(
                        _dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>().EqualTo(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.exhibitor_id)))
                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false))),
                    Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
                    .On(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.marketPlanItem_id)).EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(false)))
            )
            .Where(whereExpression)
            .GroupBy(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
            .OrderBy(
                orderByName,
                Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.schedule)).IsNotValued()).Ascending(),
                Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}")).Ascending()
            );

        // Logs the user id and query plan under this method's name, the same name passed to the
        // collection.
        _logger.LogUserQuerying(nameof(GetMarketPlanTabItems), user.Id, query.Explain());

        return new CbLiteDeserializingCollection<IMarketPlanTabItemDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetMarketPlanTabItems), query, _dataModelDeserializer, _logger);
    }

    /// <summary>
    /// Uses the same filters and joins as GetMarketPlanTabItems, but orders by the exhibitor's
    /// default building and then floor so that callers can group items by location.
    /// </summary>
    public IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanTabGroups(User user, int marketId, string exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null)
    {
        IExpression whereExpression = _dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.marketId))
            .EqualTo(Expression.Int(marketId))
            .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.profileId))).EqualTo(Expression.String(user.Id.ToUpper())))
            .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>(nameof(ExhibitorEntity.name))).Like(Expression.String("%" + exhibitorNameFilter.ToUpper() + "%")))
            .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false));

        // This applies the same one-day window as the tab items query: scheduled items whose
        // dateTime string falls from the given day's midnight up to, but not including, the next
        // midnight.
        if (dateTimeOffset.HasValue)
        {
            whereExpression =
                whereExpression
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.schedule)).IsValued())
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}").IsValued())
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}").GreaterThanOrEqualTo(Expression.String(dateTimeOffset.Value.Date.ToString("o"))))
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}").LessThan(Expression.String(dateTimeOffset.Value.Date.AddDays(1).ToString("o"))));
        }

        // BuildingAscendingFloorAscending sorts building and floor both ascending; any other sort
        // type reverses both. The building and floor always share one direction.
        var orderByDefaultBuildingId = sortType.Equals(MarketPlanSortType.BuildingAscendingFloorAscending) ? Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>(nameof(ExhibitorEntity.defaultBuildingId))).Ascending() : Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>(nameof(ExhibitorEntity.defaultBuildingId))).Descending();
        var orderByDefaultFloorNumber = sortType.Equals(MarketPlanSortType.BuildingAscendingFloorAscending) ? Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>(nameof(ExhibitorEntity.defaultFloorNumber))).Ascending() : Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>(nameof(ExhibitorEntity.defaultFloorNumber))).Descending();

        var selectResultsList = new List<ISelectResult>();
        selectResultsList.AddRange(_dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity, ExhibitorEntity>());
        selectResultsList.Add(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>());

        // After building and floor, scheduled items come before unscheduled ones, and then
        // schedule.dateTime ascending orders the items within each location.
        IOrderBy query = QueryBuilder.Select([.. selectResultsList])
            .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
            .Join(
                Join.InnerJoin(_dataSource.QueryHelper.GetDataSource<ExhibitorEntity>())
                    .On(
                        _dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>().EqualTo(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.exhibitor_id)))
                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false))),
                    Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
                    .On(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.marketPlanItem_id)).EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(false)))
            )
            .Where(whereExpression)
            .GroupBy(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
            .OrderBy(
                orderByDefaultBuildingId,
                orderByDefaultFloorNumber,
                Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.schedule)).IsNotValued()).Ascending(),
                Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>($"{nameof(MarketPlanItemEntity.schedule)}.{nameof(MarketPlanItemEntity.schedule.dateTime)}")).Ascending()
            );

        _logger.LogUserQuerying(nameof(GetMarketPlanTabGroups), user.Id, query.Explain());

        return new CbLiteDeserializingCollection<IMarketPlanTabItemDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetMarketPlanTabGroups), query, _dataModelDeserializer, _logger);
    }

    /// <summary>
    /// Always returns a model object; MarketPlanItem holds whatever Get returns for the id (null
    /// when absent). Visited is not set here.
    /// </summary>
    public IMarketPlanItemDataModel? GetMarketPlanItemDataModel(string marketPlanItemId)
    {
        return new MarketPlanItemDataModel
        {
            MarketPlanItem = _dataSource.Get<MarketPlanItemEntity>(marketPlanItemId)
        };
    }

    /// <summary>
    /// A single-item lookup that also reports whether a non-deleted activity references the item;
    /// exhibitor data is not joined.
    /// </summary>
    public IMarketPlanItemDataModel? GetMarketPlanItemDataModel(string profileId, int marketId, string exhibitorId)
    {
        IGroupBy query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity>().Append(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>()).ToArray())
            .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
            .Join(
                Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
                    .On(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.marketPlanItem_id)).EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(false)))
            )
            .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.profileId)).EqualTo(Expression.String(profileId))
                .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.marketId)).EqualTo(Expression.Int(marketId))
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.exhibitor_id)).EqualTo(Expression.String(exhibitorId))))
                .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false)))
            .GroupBy(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>());

        // The result set is disposed at the end of the method. Only the first row is used, and
        // unlike GetMarketPlanItem several matches do not throw.
        using var resultSet = query.Execute();
        var result = resultSet.AllResults().FirstOrDefault();
        if (result is null)
        {
            return null;
        }

        // The item columns and the activity exists column come from the same grouped row; Visited
        // carries that exists value.
        return new MarketPlanItemDataModel
        {
            MarketPlanItem = _dataSource.DataDeserializer.DeserializeDataEntity<MarketPlanItemEntity>(result),
            Visited = _dataSource.DataDeserializer.DeserializeDataEntityExists<ActivityEntity>(result),
        };
    }

    /// <summary>
    /// Returns one model per non-deleted item of the profile and market whose exhibitor_id appears
    /// in exhibitorIds. An empty array matches no items, and the query runs only when the
    /// collection is read.
    /// </summary>
    public IEnumerable<IMarketPlanItemDataModel> GetMarketPlanItemDataModels(string profileId, int marketId, params string[] exhibitorIds)
    {
        IGroupBy query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity>().Append(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>()).ToArray())
            .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
            .Join(
                Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
                    .On(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.marketPlanItem_id)).EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(false)))
            )
            .Where(
                _dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.profileId)).EqualTo(Expression.String(profileId))
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.marketId)).EqualTo(Expression.Int(marketId)))
                    .And(ArrayFunction.Contains(Expression.Array(exhibitorIds), _dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.exhibitor_id))))
                    .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false))
            )
            .GroupBy(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>());

        return new CbLiteDeserializingCollection<IMarketPlanItemDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetMarketPlanItemDataModels), query, _dataModelDeserializer, _logger);
    }

    /// <summary>
    /// Counts the brands on one plan item that still exist as non-deleted brand documents. It reads
    /// the item's brand_ids, then counts brand documents by meta id; it returns 0 when there is no
    /// item or no brand ids.
    /// </summary>
    public int GetBrandsOnMarketPlanCount(string profileId, int marketId, string exhibitorId)
    {
        IWhere query1 = QueryBuilder.Select(SelectResult.Property(nameof(MarketPlanItemEntity.brand_ids)))
            .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
            .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.profileId)).EqualTo(Expression.String(profileId))
                .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.marketId)).EqualTo(Expression.Int(marketId))
                    .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>(nameof(MarketPlanItemEntity.exhibitor_id)).EqualTo(Expression.String(exhibitorId))))
                .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false)));
        // The first result set stays open until the method returns; only its first row is read.
        using var resultSet1 = query1.Execute();

        var results1 = resultSet1.AllResults().FirstOrDefault();
        if (results1 is null)
        {
            return 0;
        }

        // A missing brand_ids array becomes an empty array. Any element that is not a string makes
        // Cast throw.
        var brandIds = results1.GetArray(nameof(MarketPlanItemEntity.brand_ids))?.ToList()?.Cast<string>()?.ToArray() ?? Array.Empty<string>();
        if (brandIds.Length == 0)
        {
            return 0;
        }
        // Each id becomes a string expression so that the whole list can be passed to Meta.ID.In.
        var expressions = brandIds.Select(Expression.String)
            .Cast<IExpression>()
            .ToArray();

        // Counts non-deleted brand documents whose id is in the list. For brand_ids [a, b, c] with
        // b deleted, the result is 2. A repeated id matches its document only once.
        IWhere query2 = QueryBuilder.Select(SelectResult.Expression(Function.Count(Expression.All())))
            .From(_dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Where(
                _dataSource.QueryHelper.GetIsNotDeletedExpression<BrandEntity>(false)
                    .And(Meta.ID.In(expressions))
            );
        using var resultSet2 = query2.Execute();

        var result = resultSet2.AllResults().FirstOrDefault();
        // COUNT yields one row with the number in column 0; no row falls back to 0.
        return result?.GetInt(0) ?? 0;
    }

    public void DeleteMarketPlanItem(MarketPlanItem marketPlanItem)
    {
        // The item is mapped to its entity because the DataManager deletes by entity.
        MarketPlanItemEntity marketPlanItemEntity = marketPlanItem.ToEntity();

        string metaId = _dataSource.DataManager.Delete<MarketPlanItemEntity>(marketPlanItemEntity);
        // The delete is confirmed by reading the returned id back. This check depends on Get
        // returning null for a deleted document, and any entity still found raises
        // DataSourceException.
        MarketPlanItemEntity? updatedMarketPlanItemEntity = _dataSource.Get<MarketPlanItemEntity>(metaId);
        if (updatedMarketPlanItemEntity is not null)
        {
            throw new DataSourceException("Failed to delete MarketPlanItem.");
        }
    }
}

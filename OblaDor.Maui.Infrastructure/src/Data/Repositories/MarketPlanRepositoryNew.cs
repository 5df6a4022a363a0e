/*
 * Builds Couchbase Lite queries that list one user's market plan items for one market, each row
 * holding the item and its exhibitor plus an activity-exists column, and hands back a collection
 * that deserializes the rows. Every method joins items to non-deleted exhibitors with an inner
 * join and to non-deleted activities with a left outer join, then keeps only the market's items
 * whose profileId matches the user's id without regard to case. The methods differ in filters,
 * sort order and row limit. Each one logs the query plan from Explain() before returning the
 * collection.
 */
using System.ComponentModel;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Logging;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Data.Repositories
{
     /// <summary>
     /// Holds no state besides the injected services, so each call builds a fresh query and result
     /// collection.
     /// </summary>
     public class MarketPlanRepositoryNew : IMarketPlanRepositoryNew
     {
	     private readonly IDataSource _dataSource;
	     private readonly IDataModelDeserializer _dataModelDeserializer;
	     private readonly ILogger<MarketPlanRepositoryNew> _logger;

	     /// <summary>
	     /// The data source is resolved by the "CouchbaseLiteDatabase" key, so registering
	     /// IDataSource without that key leaves this constructor unresolvable.
	     /// </summary>
	     public MarketPlanRepositoryNew([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource,
		     IDataModelDeserializer dataModelDeserializer, ILogger<MarketPlanRepositoryNew> logger)
	     {
		     _dataSource = dataSource;
		     _dataModelDeserializer = dataModelDeserializer;
		     _logger = logger;
	     }

	     /// <summary>
	     /// Returns at most five items for a card view, with no exhibitor-name or date filter.
	     /// Throws ArgumentNullException when user is null.
	     /// </summary>
	     public IEnumerable<IMarketPlanItemDataModel> GetMarketPlanCardItems(User user, int marketId)
	     {
		     ArgumentNullException.ThrowIfNull(user);
      
		     List<ISelectResult> select = [];
		     select.AddRange(_dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity, ExhibitorEntity>());
		     // The select list is the item and exhibitor columns plus one activity-exists result,
		     // and the deserializer has to accept rows in that shape.
		     select.Add(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>());
      
		     // The left outer join keeps items that have no activity, but an item with several
		     // activities yields several rows, so GroupBy on the item's meta id collapses them to
		     // one row per item. Ordering by IsNotValued() ascending puts items that have a
		     // schedule first, because false sorts before true, and those items then sort by
		     // schedule.datetime. Limit(5) is applied after this ordering.
		     ILimit query =
			     QueryBuilder.Select(select.ToArray())
				     .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
				     .Join(
					     Join
						     .InnerJoin(_dataSource.QueryHelper.GetDataSource<ExhibitorEntity>())
						     .On(_dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>()
							     .EqualTo(_dataSource.QueryHelper
								     .GetPropertyExpression<MarketPlanItemEntity>("exhibitor_id"))
							     .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false))),
					     Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
						     .On(_dataSource.QueryHelper
							     .GetPropertyExpression<ActivityEntity>("marketPlanItem_id")
							     .EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
							     .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(false))))
				     .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("marketId")
					     .EqualTo(Expression.Int(marketId))
					     .And(Function.Upper(_dataSource.QueryHelper
						     .GetPropertyExpression<MarketPlanItemEntity>("profileId")).EqualTo(
						     Expression.String(user.Id.ToUpper())))
					     .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false)))
				     .GroupBy(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
				     .OrderBy(
					     Ordering.Expression(_dataSource.QueryHelper
						     .GetPropertyExpression<MarketPlanItemEntity>("schedule")
						     .IsNotValued()).Ascending(),
					     Ordering.Expression(_dataSource.QueryHelper
						     .GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")).Ascending())
				     .Limit(Expression.Int(5));
		     
		     // Explain() is evaluated here, so the plan is computed even when the caller never
		     // enumerates the result.
		     _logger.LogUserQuerying("GetMarketPlanCardItems", user.Id, query.Explain());
		     // The query name passed here is the same name that was logged, so log lines and
		     // collection diagnostics can be matched.
		     return new CbLiteDeserializingCollection<IMarketPlanItemDataModel>(_dataSource.DataManager.DatabaseName, 
			     "GetMarketPlanCardItems", query, _dataModelDeserializer, _logger);
	     }

	     /// <summary>
	     /// Filters items by an exhibitor-name prefix and can optionally limit them to one calendar
	     /// day. The sort is by exhibitor name or by exhibitor creation time. Rejects the Building
	     /// and Floor sort types, which GetMarketPlanTabGroups handles.
	     /// </summary>
	     public IEnumerable<IMarketPlanItemDataModel> GetMarketPlanTabItems(User user, int marketId, 
		     string exhibitorNameFilter, MarketPlanSortType sortType, 
		     DateTimeOffset? dateTimeOffset = default)
	     {
		     ArgumentNullException.ThrowIfNull(user);
		     // Rejected sort types throw InvalidEnumArgumentException before any query is built.
		     if (sortType.Equals(MarketPlanSortType.Building) || sortType == MarketPlanSortType.Floor)
		     {
			     throw new InvalidEnumArgumentException(nameof(sortType), (int)sortType, typeof(MarketPlanSortType));
		     }
		     
		     
		     // The name test is a case-insensitive prefix match: a filter of "ab" becomes
		     // UPPER(name) LIKE "AB%". An empty filter yields "%". A null filter throws
		     // NullReferenceException from ToUpper(). Any % or _ typed into the filter acts as a
		     // LIKE wildcard.
		     IExpression? whereClause = _dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("marketId")
			     .EqualTo(Expression.Int(marketId))
			     .And(Function.Upper(_dataSource.QueryHelper
				     .GetPropertyExpression<MarketPlanItemEntity>("profileId")).EqualTo(
				     Expression.String(user.Id.ToUpper())))
			     .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("name"))
				     .Like(Expression.String(exhibitorNameFilter.ToUpper() + "%")))
			     .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false));
		     // With no date given, scheduled and unscheduled items are both kept.
		     if (dateTimeOffset != null)
		     {
				 // The day window is [midnight of the value's own date, next midnight), taken in
				 // the value's own offset. DateTimeOffset.Date is an unspecified-kind DateTime, so
				 // the "o" strings carry seven fractional digits and no offset. For example, 15:30
				 // on a day gives bounds of that day's 00:00:00.0000000 and the next day's.
				 // Because the bounds are strings, schedule.datetime is compared as text. The
				 // IsValued checks drop items that have no schedule.
				 whereClause = whereClause
				     .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("schedule")
					     .IsValued())
				     .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")
					     .IsValued())
				     .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")
					     .GreaterThanOrEqualTo(Expression.String(dateTimeOffset.Value.Date.ToString("o"))))
				     .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")
					     .LessThan(Expression.String(dateTimeOffset.Value.Date.AddDays(1).ToString("o"))));
		     }

			 // Alphabetical sorts by exhibitor name ascending. Every other accepted sort type
			 // falls to createdOn descending, newest exhibitor first.
			 IOrdering sortByExhibitorNameOrDateCreated = sortType.Equals(MarketPlanSortType.Alphabetical)
				 ? Ordering.Expression(_dataSource.QueryHelper
						 .GetPropertyExpression<ExhibitorEntity>("name")).Ascending()
				 : Ordering.Expression(_dataSource.QueryHelper
					 .GetPropertyExpression<ExhibitorEntity>("createdOn")).Descending();
		  
		     List<ISelectResult> select = [];
		     select.AddRange(
				 _dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity, ExhibitorEntity>());
		     select.Add(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>());
		  
		     // The joins and grouping match GetMarketPlanCardItems, but there is no row limit.
		     // Within equal primary sort keys, scheduled items come before unscheduled ones,
		     // ordered by schedule.datetime.
		     IOrderBy? query =
				 QueryBuilder.Select(select.ToArray())
					 .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
					 .Join(
						 Join
							 .InnerJoin(_dataSource.QueryHelper.GetDataSource<ExhibitorEntity>())
							 .On(_dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>()
								 .EqualTo(_dataSource.QueryHelper
									 .GetPropertyExpression<MarketPlanItemEntity>("exhibitor_id"))
								 .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false))),
						 Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
							 .On(_dataSource.QueryHelper
								 .GetPropertyExpression<ActivityEntity>("marketPlanItem_id")
								 .EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
								 .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(false))))
					 .Where(whereClause)
					 .GroupBy(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
					 .OrderBy(sortByExhibitorNameOrDateCreated,
						 Ordering.Expression(_dataSource.QueryHelper
								 .GetPropertyExpression<MarketPlanItemEntity>("schedule")
								 .IsNotValued())
							 .Ascending(),
						 Ordering.Expression(_dataSource.QueryHelper
							 .GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")).Ascending());

		     // The plan is logged under this method's name before the collection is created.
		     _logger.LogUserQuerying("GetMarketPlanTabItems", user.Id, query.Explain());
		     return new CbLiteDeserializingCollection<IMarketPlanItemDataModel>(_dataSource.DataManager.DatabaseName, 
			     "GetMarketPlanTabItems", query, _dataModelDeserializer, _logger);
	     }
	     
		 /// <summary>
		 /// Applies the same user, market, name-prefix and optional day filters as
		 /// GetMarketPlanTabItems, but sorts by the exhibitor's default building and floor for
		 /// grouped display. Rejects the Alphabetical and DateCreated sort types.
		 /// </summary>
		 public IEnumerable<IMarketPlanItemDataModel> GetMarketPlanTabGroups(User user, int marketId, 
			 string exhibitorNameFilter, MarketPlanSortType sortType, 
			 DateTimeOffset? dateTimeOffset = default)
		 {
			 ArgumentNullException.ThrowIfNull(user);
			 // These are the sort types that GetMarketPlanTabItems accepts. Here they throw
			 // InvalidEnumArgumentException.
			 if (sortType.Equals(MarketPlanSortType.Alphabetical) || sortType == MarketPlanSortType.DateCreated)
			 {
				 throw new InvalidEnumArgumentException(nameof(sortType), (int)sortType, typeof(MarketPlanSortType));
			 }
		     
		     
			 // Built the same way as in GetMarketPlanTabItems, so a change to one filter has to be
			 // repeated there to keep tabs and groups consistent.
			 IExpression? whereClause = _dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("marketId")
				 .EqualTo(Expression.Int(marketId))
				 .And(Function.Upper(_dataSource.QueryHelper
					 .GetPropertyExpression<MarketPlanItemEntity>("profileId")).EqualTo(
					 Expression.String(user.Id.ToUpper())))
				 .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("name"))
					 .Like(Expression.String(exhibitorNameFilter.ToUpper() + "%")))
				 .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false));
			 // Adds the same one-day window, with start-inclusive and end-exclusive string bounds,
			 // when a date is given.
			 if (dateTimeOffset != null)
			 {
				 whereClause = whereClause
					 .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("schedule")
						 .IsValued())
					 .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")
						 .IsValued())
					 .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")
						 .GreaterThanOrEqualTo(Expression.String(dateTimeOffset.Value.Date.ToString("o"))))
					 .And(_dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")
						 .LessThan(Expression.String(dateTimeOffset.Value.Date.AddDays(1).ToString("o"))));
			 }
			 
			 // Building sorts defaultBuildingId ascending. Any other accepted sort type sorts it
			 // descending.
			 IOrdering sortByBuildingDefault = sortType.Equals(MarketPlanSortType.Building)
				 ? Ordering.Expression(_dataSource.QueryHelper
					 .GetPropertyExpression<ExhibitorEntity>("defaultBuildingId")).Ascending()
				 : Ordering.Expression(_dataSource.QueryHelper
					 .GetPropertyExpression<ExhibitorEntity>("defaultBuildingId")).Descending();

			 // Floor number follows the same direction as building, so both keys are ascending
			 // only for Building and descending otherwise.
			 IOrdering sortByFloorDefault = sortType.Equals(MarketPlanSortType.Building)
				 ? Ordering.Expression(_dataSource.QueryHelper
					 .GetPropertyExpression<ExhibitorEntity>("defaultFloorNumber")).Ascending()
				 : Ordering.Expression(_dataSource.QueryHelper
					 .GetPropertyExpression<ExhibitorEntity>("defaultFloorNumber")).Descending();
		  
		     List<ISelectResult> select = [];
		     select.AddRange(
				 _dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity, ExhibitorEntity>());
		     select.Add(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>());
		  
		     // Building is the first sort key and floor the second, so floors are ordered within
		     // each building. Schedule presence and datetime then break ties.
		     IOrderBy? query =
				 QueryBuilder.Select(select.ToArray())
					 .From(_dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>())
					 .Join(
						 Join
							 .InnerJoin(_dataSource.QueryHelper.GetDataSource<ExhibitorEntity>())
							 .On(_dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>()
								 .EqualTo(_dataSource.QueryHelper
									 .GetPropertyExpression<MarketPlanItemEntity>("exhibitor_id"))
								 .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false))),
						 Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
							 .On(_dataSource.QueryHelper
								 .GetPropertyExpression<ActivityEntity>("marketPlanItem_id")
								 .EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
								 .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(false))))
					 .Where(whereClause)
					 .GroupBy(_dataSource.QueryHelper.GetMetaIdExpression<MarketPlanItemEntity>())
					 .OrderBy(sortByBuildingDefault, sortByFloorDefault,
						 Ordering.Expression(_dataSource.QueryHelper
								 .GetPropertyExpression<MarketPlanItemEntity>("schedule")
								 .IsNotValued())
							 .Ascending(),
						 Ordering.Expression(_dataSource.QueryHelper
							 .GetPropertyExpression<MarketPlanItemEntity>("schedule.datetime")).Ascending());

		     // Explain() runs the planner now and logs the plan under the method name.
		     _logger.LogUserQuerying("GetMarketPlanTabGroups", user.Id, query.Explain());
		     return new CbLiteDeserializingCollection<IMarketPlanItemDataModel>(_dataSource.DataManager.DatabaseName, 
			     "GetMarketPlanTabGroups", query, _dataModelDeserializer, _logger);
	     }

     }
}

/*
 * Stores and looks up activity records in the document database reached through the IDataSource
 * registered under the "CouchbaseLiteDatabase" key. Save copies an Activity into an
 * ActivityEntity, writes it and reads it back by the returned id. GetActivity and HasActivities
 * build Couchbase Lite queries from QueryHelper expressions. Each one turns the first result row
 * into an entity or an existence flag through DataDeserializer.
 */
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Exceptions;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.DependencyInjection;

namespace OblaDor.Maui.Infrastructure.Data.Repositories
{
    public class ActivityRepository : IActivityRepository
    {
        private readonly IDataSource _dataSource;

        /// <summary>
        /// The key must match the one used for the keyed singleton in AddCouchbase, or this
        /// repository can't be resolved.
        /// </summary>
        public ActivityRepository([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public Activity Save(Activity activity)
        {
            // Only these six fields are copied, so any other Activity property is not written by
            // Save.
            ActivityEntity activityEntity = new ActivityEntity()
            {
                MetaId = activity.MetaId,
                marketId = activity.marketId,
                profileId = activity.profileId,
                marketPlanItem_id = activity.marketPlanItem_id,
                activityType = activity.activityType,
                activityType_id = activity.activityType_id
            };

            // The entity is read back by the id Save returns, so the caller gets the stored
            // document and not the object passed in.
            var savedId = _dataSource.DataManager.Save(activityEntity);
            var savedEntity = _dataSource.Get<ActivityEntity>(savedId);

            // A failed read-back is treated as a failed save and raises DataSourceException
            // instead of returning null.
            if (savedEntity == null)
            {
                throw new DataSourceException("Failed to retrieve MarketPlanItem after saving it.");
            }

            return savedEntity;
        }

        public Activity GetActivity(string profileId, int marketId, String marketPlanItemId, ActivityType? activityType = null)
        {
            // All conditions must hold: same profile, same market, same market plan item, and an
            // entity not flagged as deleted.
            IExpression queryExpression = _dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.profileId)).EqualTo(Expression.String(profileId))
                                    .And(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.marketId)).EqualTo(Expression.Int(marketId)))
                                    .And(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.marketPlanItem_id)).EqualTo(Expression.String(marketPlanItemId)))
                                    .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ActivityEntity>(isDeleted: false));

            // When activityType is null, the type is not filtered and any activity type for that
            // item can match. Otherwise the enum member's name from ToString must equal the stored
            // string.
            if (activityType.HasValue)
            {
                queryExpression = queryExpression.And(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.activityType)).EqualTo(Expression.String(activityType.Value.ToString())));
            }

            var selectResult = _dataSource.QueryHelper.GetSelectResults<ActivityEntity>();
            var dataSource = _dataSource.QueryHelper.GetDataSource<ActivityEntity>();

            var query = QueryBuilder.Select(selectResult)
                .From(dataSource)
                .Where(queryExpression);

            // The result set is disposed when the method returns, after the first row has been
            // deserialized.
            using var result = query.Execute();
            // No ordering is applied, so when several documents match, the database decides which
            // one comes first.
            var firstResult = result.AllResults().FirstOrDefault();

            // The null-forgiving operator hides that null is returned when nothing matches, so
            // callers must check for null.
            return (firstResult != null ? _dataSource.DataDeserializer.DeserializeDataEntity<ActivityEntity>(firstResult) : null)!;
        }

        public bool HasActivities(string marketPlanItemId)
        {
            // The query selects only an existence result, and its one condition is that
            // marketPlanItem_id equals the argument.
            List<ISelectResult> selectResults = new List<ISelectResult>();
            selectResults.Add(_dataSource.QueryHelper.GetExistsSelectResult<ActivityEntity>());

            var query = QueryBuilder.Select(selectResults.ToArray())
                .From(_dataSource.QueryHelper.GetDataSource<ActivityEntity>())
                .Where(_dataSource.QueryHelper.GetPropertyExpression<ActivityEntity>(nameof(ActivityEntity.marketPlanItem_id)).EqualTo(Expression.String(marketPlanItemId)));

            using var result = query.Execute();
            var firstResult = result.AllResults().FirstOrDefault();

            // An empty result set gives false without calling the deserializer.
            return firstResult != null ? _dataSource.DataDeserializer.DeserializeDataEntityExists<ActivityEntity>(firstResult) : false;
        }
    }
}

/*
 * Each public method builds one Couchbase Lite query, logs the query's plan with the user's id
 * through LogUserQuerying, and returns it wrapped in a CbLiteDeserializingCollection. That
 * collection receives the database name, the method's name, the query, the shared deserializer and
 * the logger. Two query styles are used. GetAllMarketsPageItems and GetMarketPageItem rely on
 * QueryHelper helpers for data sources, select lists and property paths. The other methods fetch
 * collections and their metadata from DataManager and qualify every property with the metadata's
 * Name alias. Registrations are matched to the user by comparing profileId and user.Id after both
 * are uppercased, so letter case never prevents a match.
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
using IDataSource = Extensions.CouchbaseLite.Services.IDataSource;

namespace OblaDor.Maui.Infrastructure.Data.Repositories
{
    /// <summary>
    /// Repository that builds Couchbase Lite queries over markets, registrations and content blocks
    /// and returns them as lazily deserialized collections keyed by the calling method's name.
    /// </summary>
    public class MarketRepositoryNew : IMarketRepositoryNew
    {
        /// <summary>
        /// Keyed data source that supplies the QueryHelper used to build expressions and the
        /// DataManager that provides collections, their metadata and the database name.
        /// </summary>
        private readonly IDataSource _dataSource;
        /// <summary>
        /// One deserializer instance is handed to every collection this repository returns, so all
        /// result types share it.
        /// </summary>
        private readonly IDataModelDeserializer _dataModelDeserializer;
        /// <summary>
        /// Used here to log each query plan, and passed on to every returned collection.
        /// </summary>
        private readonly ILogger<MarketRepositoryNew> _logger;

        /// <summary>
        /// The data source is resolved by the "CouchbaseLiteDatabase" key, so a plain unkeyed
        /// IDataSource registration is not injected here.
        /// </summary>
        public MarketRepositoryNew([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource,
                                   IDataModelDeserializer dataModelDeserializer, 
                                   ILogger<MarketRepositoryNew> logger)
        {
            // The dependencies are stored without null checks, so a missing one only fails on
            // first use inside a query method.
            _dataSource = dataSource;
            _dataModelDeserializer = dataModelDeserializer;
            _logger = logger;
        }

        /// <summary>
        /// Returns markets whose cycle window contains the current UTC instant, each paired with
        /// the user's registration if one exists.
        /// </summary>
        public IEnumerable<IAllMarketDataModel> GetAllMarketsPageItems(User user)
        {
            // The user id goes into the join condition, so a null user must fail before any query
            // is built.
            ArgumentNullException.ThrowIfNull(user);

            // Captured once so both ends of the cycle window compare against the same instant.
            DateTimeOffset now = DateTimeOffset.UtcNow;

            // Left outer join keeps markets the user has not registered for; their registration
            // columns come back empty.
            IQuery query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketEntity, RegistrationEntity>())
                                       .From(_dataSource.QueryHelper.GetDataSource<MarketEntity>())
                                       .Join(Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<RegistrationEntity>())
                                                 .On(_dataSource.QueryHelper.GetPropertyExpression<RegistrationEntity>("eventCode")
                                                                .EqualTo(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>("eventCode"))
                                                                .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<RegistrationEntity>("profileId")).EqualTo(Expression.String(user.Id.ToUpper())))
                                                                .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<RegistrationEntity>())))
                                       .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>("cycleFromDate").LessThanOrEqualTo(Expression.Date(now))
                                                         .And(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>("cycleToDate").GreaterThanOrEqualTo(Expression.Date(now)))
                                                         .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketEntity>()))
                                       .OrderBy(Ordering.Expression(_dataSource.QueryHelper.GetMetaIdAliasPropertyExpression<RegistrationEntity>().IsNotValued()).Ascending(), Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>("fromDate")).Ascending());

            // The query plan is logged together with the user id for this call.
            _logger.LogUserQuerying(nameof(GetAllMarketsPageItems), user.Id, query.Explain());

            // nameof keeps the string passed to the collection identical to this method's name, so
            // renaming the method also changes the value the collection receives.
            return new CbLiteDeserializingCollection<IAllMarketDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetAllMarketsPageItems), query, _dataModelDeserializer, _logger);
        }

        /// <summary>
        /// Returns the market with the given id, joined to the user's registration if present.
        /// </summary>
        public IEnumerable<IScanAndGoDataModel> GetScanAndGoItem(User user, int marketId)
        {
            // The user id is uppercased inside the join condition below, so a null user has to be
            // rejected before any query parts are built.
            ArgumentNullException.ThrowIfNull(user);

            // The out metadata supplies Name, which serves both as the From alias and as the
            // qualifier for every market property, and IdAlias, which labels the selected market
            // document id.
            Collection marketCollection = _dataSource.DataManager.GetCollection<MarketEntity>(out CollectionMetadata marketCollectionMetadata);
            // The registration metadata plays the same role for the joined side, so the id and
            // content of each collection come back under separate names in the same row.
            Collection registrationCollection = _dataSource.DataManager.GetCollection<RegistrationEntity>(out CollectionMetadata registrationCollectionMetadata);

            // Ids are selected under each collection's alias so the deserializer can tell market
            // and registration documents apart in one result row.
            IQuery query = QueryBuilder.Select(SelectResult.Expression(Meta.ID.From(marketCollectionMetadata.Name)).As(marketCollectionMetadata.IdAlias),
                                               SelectResult.All().From(marketCollectionMetadata.Name),
                                               SelectResult.Expression(Meta.ID.From(registrationCollectionMetadata.Name)).As(registrationCollectionMetadata.IdAlias),
                                               SelectResult.All().From(registrationCollectionMetadata.Name))
                                       .From(DataSource.Collection(marketCollection).As(marketCollectionMetadata.Name))
                                       .Join(Join.LeftOuterJoin(DataSource.Collection(registrationCollection).As(registrationCollectionMetadata.Name))
                                                 .On(Expression.Property("eventCode").From(registrationCollectionMetadata.Name)
                                                               .EqualTo(Expression.Property("eventCode").From(marketCollectionMetadata.Name))
                                                               .And(Function.Upper(Expression.Property("profileId").From(registrationCollectionMetadata.Name)).EqualTo(Expression.String(user.Id.ToUpper())))
                                                               .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<RegistrationEntity>())))
                                       .Where(Expression.Property("marketId").From(marketCollectionMetadata.Name).EqualTo(Expression.Int(marketId))
                                                         .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketEntity>()));

            // Explain is evaluated on every call to build the logged plan text, before the
            // collection is returned.
            _logger.LogUserQuerying(nameof(GetScanAndGoItem), user.Id, query.Explain());

            // For a market the user has not registered for, the left outer join still yields one
            // row, whose registration id and content are missing rather than the row being
            // dropped.
            return new CbLiteDeserializingCollection<IScanAndGoDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetScanAndGoItem), query, _dataModelDeserializer, _logger);
        }

        /// <summary>
        /// Only the market itself is read; no registration data is joined.
        /// </summary>
        public IEnumerable<IMarketDataModel> GetMarketPageItem(User user, int marketId)
        {
            // The filter matches marketId as an integer through Expression.Int and excludes
            // deleted markets through the helper's not-deleted expression.
            IQuery query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketEntity>())
                                       .From(_dataSource.QueryHelper.GetDataSource<MarketEntity>())
                                       .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>("marketId").EqualTo(Expression.Int(marketId))
                                                         .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketEntity>()));

            // user is dereferenced here without a prior null check, so a null user throws
            // NullReferenceException.
            _logger.LogUserQuerying(nameof(GetMarketPageItem), user.Id, query.Explain());

            // As in the other methods, the query is only built and handed over here; the
            // repository never reads its rows.
            return new CbLiteDeserializingCollection<IMarketDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetMarketPageItem), query, _dataModelDeserializer, _logger);
        }

        /// <summary>
        /// Same query shape as GetScanAndGoItem; only the model type the rows are deserialized into
        /// differs.
        /// </summary>
        public IEnumerable<IProfileDataModel> GetProfileItem(User user, int marketId)
        {
            // The null check runs before user.Id.ToUpper() is reached in the join condition.
            ArgumentNullException.ThrowIfNull(user);

            // Collection and metadata are fetched the same way as in GetScanAndGoItem, and the
            // aliases are applied the same way.
            Collection marketCollection = _dataSource.DataManager.GetCollection<MarketEntity>(out CollectionMetadata marketCollectionMetadata);
            // The registration side again uses its own alias and IdAlias, so the deserializer can
            // separate the two documents in one row.
            Collection registrationCollection = _dataSource.DataManager.GetCollection<RegistrationEntity>(out CollectionMetadata registrationCollectionMetadata);

            // This query duplicates GetScanAndGoItem's text rather than sharing it, so a change
            // meant to apply to both has to be made in both places.
            IQuery query = QueryBuilder.Select(SelectResult.Expression(Meta.ID.From(marketCollectionMetadata.Name)).As(marketCollectionMetadata.IdAlias),
                                               SelectResult.All().From(marketCollectionMetadata.Name),
                                               SelectResult.Expression(Meta.ID.From(registrationCollectionMetadata.Name)).As(registrationCollectionMetadata.IdAlias),
                                               SelectResult.All().From(registrationCollectionMetadata.Name))
                                       .From(DataSource.Collection(marketCollection).As(marketCollectionMetadata.Name))
                                       .Join(Join.LeftOuterJoin(DataSource.Collection(registrationCollection).As(registrationCollectionMetadata.Name))
                                                 .On(Expression.Property("eventCode").From(registrationCollectionMetadata.Name)
                                                               .EqualTo(Expression.Property("eventCode").From(marketCollectionMetadata.Name))
                                                               .And(Function.Upper(Expression.Property("profileId").From(registrationCollectionMetadata.Name)).EqualTo(Expression.String(user.Id.ToUpper())))
                                                               .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<RegistrationEntity>())))
                                       .Where(Expression.Property("marketId").From(marketCollectionMetadata.Name).EqualTo(Expression.Int(marketId))
                                                         .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketEntity>()));

            // The log entry differs from GetScanAndGoItem's only in the method name passed in.
            _logger.LogUserQuerying(nameof(GetProfileItem), user.Id, query.Explain());

            // The query is the same as in GetScanAndGoItem, but the rows are handed to a
            // collection typed to IProfileDataModel instead.
            return new CbLiteDeserializingCollection<IProfileDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetProfileItem), query, _dataModelDeserializer, _logger);
        }

        /// <summary>
        /// Content blocks for one market, ordered by sortOrder ascending.
        /// </summary>
        public IEnumerable<IMarketContentBlockDataModel> GetMarketContentBlockItems(User user, int marketId)
        {
            // Only the content block collection is queried, with no join, so each row describes a
            // single content block document.
            Collection collection = _dataSource.DataManager.GetCollection<MarketContentBlockEntity>(out CollectionMetadata collectionMetadata);

            // The document id is selected under IdAlias and placed next to SelectResult.All(), so
            // each row carries its id as well as the block's properties.
            IQuery query = QueryBuilder.Select(SelectResult.Expression(Meta.ID.From(collectionMetadata.Name)).As(collectionMetadata.IdAlias),
                                               SelectResult.All())
                                       .From(DataSource.Collection(collection))
                                       .Where(Expression.Property("marketId").From(collectionMetadata.Name).EqualTo(Expression.Int(marketId)))
                                       .OrderBy(Ordering.Expression(Expression.Property("sortOrder").From(collectionMetadata.Name)).Ascending());

            // A null user throws here, since no null check precedes this line.
            _logger.LogUserQuerying(nameof(GetMarketContentBlockItems), user.Id, query.Explain());

            // Rows reach the collection already in sortOrder order, so no sorting is needed
            // afterwards.
            return new CbLiteDeserializingCollection<IMarketContentBlockDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetMarketContentBlockItems), query, _dataModelDeserializer, _logger);
        }
    }
}

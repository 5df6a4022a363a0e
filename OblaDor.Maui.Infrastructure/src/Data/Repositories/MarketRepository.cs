/*
 * Reads markets from the Couchbase Lite database, some of them left-joined with the given user's
 * registration for the same event, and hands each built query to a deserializing collection that
 * turns rows into data models. Every method follows the same order: build the query, log it with
 * its Explain plan and the user id, then return the collection without executing the query itself.
 * Registrations are matched on event code and on the profile id compared in upper case, and
 * deleted markets and registrations are filtered out in each query.
 */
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

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

/// <summary>
/// Every public method that takes a User null-checks it before building its query.
/// </summary>
public class MarketRepository : IMarketRepository
{
    /// <summary>
    /// Keyed data source whose query helper builds collection-aware expressions and whose data
    /// manager supplies the database name and collections.
    /// </summary>
    private readonly IDataSource _dataSource;
    private readonly IDataModelDeserializer _dataModelDeserializer;
    private readonly ILogger<MarketRepository> _logger;

    /// <summary>
    /// The key picks the Couchbase Lite registration of IDataSource among the keyed services.
    /// </summary>
    public MarketRepository([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource, IDataModelDeserializer dataModelDeserializer, ILogger<MarketRepository> logger)
    {
        _dataSource = dataSource;
        _dataModelDeserializer = dataModelDeserializer;
        _logger = logger;
    }

    /// <summary>
    /// Returns the markets whose cycle window contains the current moment, each with the user's
    /// registration if there is one; a null user throws before any query is built.
    /// </summary>
    public IEnumerable<IAllMarketDataModel> GetAllMarketsPageItems(User user)
    {
        ArgumentNullException.ThrowIfNull(user, nameof(user));

        // Taken once so both ends of the cycle window are compared against the same instant; both
        // bounds are inclusive, so a market whose cycleToDate equals now still appears.
        var now = DateTimeOffset.UtcNow;

        // The deleted-registration test sits in the ON clause, so a market whose only registration
        // is deleted still comes back, just with no registration. User ids match whatever case the
        // stored profileId uses, since both sides are upper-cased. Ordering puts rows with a
        // registration first, because IsNotValued is false for them and false sorts before true,
        // then by fromDate ascending: a registered market that starts later still precedes an
        // unregistered one that starts earlier.
        var query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketEntity, RegistrationEntity>())
                                .From(_dataSource.QueryHelper.GetDataSource<MarketEntity>())
                                .Join(Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<RegistrationEntity>())
                                           .On(_dataSource.QueryHelper.GetPropertyExpression<RegistrationEntity>(nameof(RegistrationEntity.eventCode))
                                                          .EqualTo(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>(nameof(MarketEntity.eventCode)))
                                                          .And(Function.Upper(_dataSource.QueryHelper.GetPropertyExpression<RegistrationEntity>(nameof(RegistrationEntity.profileId)))
                                                                       .EqualTo(Expression.String(user.Id.ToUpper())))
                                                          .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<RegistrationEntity>(false))))
                                .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>(nameof(MarketEntity.cycleFromDate))
                                                .LessThanOrEqualTo(Expression.Date(now))
                                           .And(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>(nameof(MarketEntity.cycleToDate))
                                                           .GreaterThanOrEqualTo(Expression.Date(now)))
                                           .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketEntity>(false)))
                                .OrderBy(Ordering.Expression(_dataSource.QueryHelper.GetMetaIdAliasPropertyExpression<RegistrationEntity>().IsNotValued()).Ascending(),
                                         Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>(nameof(MarketEntity.fromDate))).Ascending());

        // Explain is called here only to log the query plan; the user id tags the entry.
        _logger.LogUserQuerying(nameof(GetAllMarketsPageItems), user.Id, query.Explain());

        // Nothing here executes the query; the collection receives the database and method names
        // alongside the query and the model deserializer that builds each row's
        // IAllMarketDataModel.
        return new CbLiteDeserializingCollection<IAllMarketDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetAllMarketsPageItems), query, _dataModelDeserializer, _logger);
    }

    /// <summary>
    /// Like the all-markets query, deleted markets are left out and a deleted registration joins as none.
    /// </summary>
    public IEnumerable<IScanAndGoDataModel> GetScanAndGoItem(User user, int marketId)
    {
        ArgumentNullException.ThrowIfNull(user, nameof(user));

        // GetCollection also yields each collection's metadata, whose Name serves as the query
        // alias and whose IdAlias names the selected document id column.
        var marketCollection = _dataSource.DataManager.GetCollection<MarketEntity>(out var marketMetadata);
        var registrationCollection = _dataSource.DataManager.GetCollection<RegistrationEntity>(out var registrationMetadata);

        // Each side selects its document id under its IdAlias plus all of its properties. Only the
        // market id narrows the markets, with no cycle window, so a market outside its cycle still
        // returns; if several live registrations of the user match one market, the join gives one
        // row per registration.
        var query = QueryBuilder.Select(SelectResult.Expression(Meta.ID.From(marketMetadata.Name)).As(marketMetadata.IdAlias),
                                        SelectResult.All().From(marketMetadata.Name),
                                        SelectResult.Expression(Meta.ID.From(registrationMetadata.Name)).As(registrationMetadata.IdAlias),
                                        SelectResult.All().From(registrationMetadata.Name))
                                .From(DataSource.Collection(marketCollection).As(marketMetadata.Name))
                                .Join(Join.LeftOuterJoin(DataSource.Collection(registrationCollection).As(registrationMetadata.Name))
                                          .On(Expression.Property(nameof(RegistrationEntity.eventCode)).From(registrationMetadata.Name)
                                                        .EqualTo(Expression.Property(nameof(RegistrationEntity.eventCode)).From(marketMetadata.Name))
                                                        .And(Function.Upper(Expression.Property(nameof(RegistrationEntity.profileId)).From(registrationMetadata.Name))
                                                                     .EqualTo(Expression.String(user.Id.ToUpper())))
                                                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<RegistrationEntity>(false))))
                                .Where(Expression.Property(nameof(MarketEntity.marketId)).From(marketMetadata.Name)
                                                 .EqualTo(Expression.Int(marketId))
                                          .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketEntity>(false)));
        _logger.LogUserQuerying(nameof(GetScanAndGoItem), user.Id, query.Explain());

        return new CbLiteDeserializingCollection<IScanAndGoDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetScanAndGoItem), query, _dataModelDeserializer, _logger);
    }

    /// <summary>
    /// Returns the market with the given id and no registration, whatever its cycle dates; an id
    /// with no live market makes the query match no rows.
    /// </summary>
    public IEnumerable<IMarketDataModel> GetMarketPageItem(int marketId)
    {
        var query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<MarketEntity>())
                                .From(_dataSource.QueryHelper.GetDataSource<MarketEntity>())
                                .Where(_dataSource.QueryHelper.GetPropertyExpression<MarketEntity>(nameof(MarketEntity.marketId))
                                                .EqualTo(Expression.Int(marketId))
                                          .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketEntity>(false)));

        // No user is involved, so null is logged in place of a user id.
        _logger.LogUserQuerying(nameof(GetMarketPageItem), null, query.Explain());

        return new CbLiteDeserializingCollection<IMarketDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetMarketPageItem), query, _dataModelDeserializer, _logger);
    }

    /// <summary>
    /// Built the same way as GetScanAndGoItem, with its deleted filters, but its rows deserialize
    /// into the profile data model instead.
    /// </summary>
    public IEnumerable<IProfileDataModel> GetProfileItem(User user, int marketId)
    {
        ArgumentNullException.ThrowIfNull(user, nameof(user));

        // Same collections and aliases as GetScanAndGoItem; a change to either query's join or
        // filters has to be made in both to keep them alike.
        var marketCollection = _dataSource.DataManager.GetCollection<MarketEntity>(out var marketMetadata);
        var registrationCollection = _dataSource.DataManager.GetCollection<RegistrationEntity>(out var registrationMetadata);

        var query = QueryBuilder.Select(SelectResult.Expression(Meta.ID.From(marketMetadata.Name)).As(marketMetadata.IdAlias),
                                        SelectResult.All().From(marketMetadata.Name),
                                        SelectResult.Expression(Meta.ID.From(registrationMetadata.Name)).As(registrationMetadata.IdAlias),
                                        SelectResult.All().From(registrationMetadata.Name))
                                .From(DataSource.Collection(marketCollection).As(marketMetadata.Name))
                                .Join(Join.LeftOuterJoin(DataSource.Collection(registrationCollection).As(registrationMetadata.Name))
                                          .On(Expression.Property(nameof(RegistrationEntity.eventCode)).From(registrationMetadata.Name)
                                                        .EqualTo(Expression.Property(nameof(RegistrationEntity.eventCode)).From(marketMetadata.Name))
                                                        .And(Function.Upper(Expression.Property(nameof(RegistrationEntity.profileId)).From(registrationMetadata.Name))
                                                                     .EqualTo(Expression.String(user.Id.ToUpper())))
                                                        .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<RegistrationEntity>(false))))
                                .Where(Expression.Property(nameof(MarketEntity.marketId)).From(marketMetadata.Name)
                                                 .EqualTo(Expression.Int(marketId))
                                          .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<MarketEntity>(false)));
        _logger.LogUserQuerying(nameof(GetProfileItem), user.Id, query.Explain());

        // The shared row shape reaches the model deserializer as IProfileDataModel here.
        return new CbLiteDeserializingCollection<IProfileDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetProfileItem), query, _dataModelDeserializer, _logger);
    }
}

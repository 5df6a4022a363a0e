/*
 * Builds and runs Couchbase Lite queries over brand, exhibitor and market plan item documents, all
 * through the injected data source's query helper, which supplies collection sources, property and
 * meta-id expressions, select lists and the not-deleted condition. List methods hand the built
 * query, not its results, to a CbLiteDeserializingCollection together with the shared deserializer
 * and logger. Single-item and count methods execute at once and map rows through the data source's
 * DataDeserializer. The brands directory page and its count share the private builders
 * GetExhibitorJoinExpression and GetBrandExpression, so both apply the same market, name and
 * filter conditions. Each recognised filter name adds an AND term, while the values inside one
 * filter are joined with OR.
 */
using System.IO;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Models.Brands;
using OblaDor.Maui.Application.Models.Exhibitors;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Exceptions;
using OblaDor.Maui.Infrastructure.Logging;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using IDataSource = Extensions.CouchbaseLite.Services.IDataSource;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

/// <summary>
/// Holds no state beyond the three injected services, so each method builds a fresh query from its
/// arguments.
/// </summary>
public class BrandRepository : IBrandRepository
{
    private readonly IDataSource dataSource;
    private readonly IDataModelDeserializer _dataModelDeserializer;
    private readonly ILogger<BrandRepository> logger;

    /// <summary>
    /// The keyed attribute picks the IDataSource registered under "CouchbaseLiteDatabase" rather
    /// than any other IDataSource in the container.
    /// </summary>
    public BrandRepository([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource, IDataModelDeserializer dataModelDeserializer,
        ILogger<BrandRepository> logger)
    {
        this.dataSource = dataSource;
        _dataModelDeserializer = dataModelDeserializer;
        this.logger = logger;
    }
    
    /// <summary>
    /// Each row combines brand fields, the owning exhibitor's filterable fields and any market plan
    /// item the user holds for that brand. A brand with no plan item still appears, with empty plan
    /// columns, because the plan items are left-outer-joined.
    /// </summary>
    public IEnumerable<IBrandDetailDataModel> GetBrandsDirectoryPageItems(User user, int marketId, string brandNameFilter, IList<FilterData>? filters = null)
    {
        // The exhibitor join carries the exhibitor-level filters, so brands whose exhibitor fails
        // a filter are removed by the inner join rather than by the WHERE clause.
        IExpression exhibitorJoinExpression = GetExhibitorJoinExpression(filters);
        IExpression brandExpression = GetBrandExpression(marketId, brandNameFilter, filters);

        IExpression exhibitorMetaIdExpression = dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>();
        IExpression profileIdExpression = dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("profileId").EqualTo(Expression.String(user.Id));
        IExpression marketPlanItemExhibitorIdExpression = dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("exhibitor_id").EqualTo(exhibitorMetaIdExpression);
        // Guards the Contains test below, so the array branch only matches plan items that
        // actually have a brand_ids value.
        IExpression isBrandInMarketPlanExpression = dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("brand_ids").IsValued();
        IExpression brandIdsIncludeBrandIdExpression = isBrandInMarketPlanExpression.And(ArrayFunction.Contains(dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("brand_ids"), dataSource.QueryHelper.GetMetaIdExpression<BrandEntity>()));
        IExpression isExhibitorBrand = dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("isExhibitorBrand").EqualTo(Expression.Boolean(true));
        // A plan item joins when it belongs to this brand's exhibitor and to this user, and either
        // lists this brand's id in brand_ids or the brand is flagged isExhibitorBrand. A flagged
        // brand therefore matches any of the user's plan items for its exhibitor.
        IExpression marketPlanItemJoinExpression =
        marketPlanItemExhibitorIdExpression
            .And(profileIdExpression)
            .And(
                brandIdsIncludeBrandIdExpression
                    .Or(isExhibitorBrand));
        
        var brandNameProperty = dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("name");
        // True for names beginning with a digit. Used as the first sort key below.
        var brandNameStartsWithNumber = brandNameProperty.Regex(Expression.String("^[0-9]"));

        
        // The select lists are built per collection so each entity type contributes only the
        // properties the directory page deserializes, plus every market plan item property.
        var collectionPropSelectResults = new List<ISelectResult>();
        collectionPropSelectResults.AddRange(dataSource.QueryHelper.GetSelectResults<BrandEntity>("exhibitor_id", "marketId", "logo", "name", "isExhibitorBrand", "newToMarket"));
        collectionPropSelectResults.AddRange(dataSource.QueryHelper.GetSelectResults<ExhibitorEntity>("styles", "pricePoints", "exhibitorBuyingPreferences", "specialProductServiceOfferings", "categories", "showrooms", "name", "showSpecials"));
        collectionPropSelectResults.AddRange(dataSource.QueryHelper.GetSelectResults<MarketPlanItemEntity>());

        // Sorting ascending on the digit test puts false before true, so letter-led names come
        // first. The second key sorts on the lower-cased name, which makes the order
        // case-insensitive. Example: "3 Oaks", "birch", "Apple" come out as "Apple", "birch", "3
        // Oaks".
        IOrderBy queryNoEng = QueryBuilder
            .Select(collectionPropSelectResults.ToArray())
            .From(dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Join(
                Join.InnerJoin(dataSource.QueryHelper.GetDataSource<ExhibitorEntity>()).On(exhibitorJoinExpression),
                Join.LeftOuterJoin(dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>()).On(marketPlanItemJoinExpression.And(dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false)))
            )
            .Where(
                brandExpression
            ).OrderBy(Ordering.Expression(brandNameStartsWithNumber).Ascending(),
                Ordering.Expression(Function.Lower(brandNameProperty)).Ascending());

        // Logs the method name, the user id and the query plan from Explain() before the
        // collection is created.
        logger.LogUserQuerying(nameof(GetBrandsDirectoryPageItems), user.Id, queryNoEng.Explain());
        
        return new CbLiteDeserializingCollection<IBrandDetailDataModel>(dataSource.DataManager.DatabaseName, nameof(GetBrandsDirectoryPageItems), queryNoEng, _dataModelDeserializer, logger);
    }
    
    /// <summary>
    /// Returns every non-deleted brand in the market, including those flagged isExhibitorBrand,
    /// paired with its non-deleted exhibitor. Brands whose exhibitor is missing or deleted drop out
    /// through the inner join.
    /// </summary>
    public IEnumerable<IExhibitorBrandDataModel> GetExhibitorBrands(User user, int marketId)
    {
        IOrderBy queryBy = QueryBuilder
            .Select(dataSource.QueryHelper.GetSelectResults<BrandEntity, ExhibitorEntity>())
            .From(dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Join(
                Join.InnerJoin(dataSource.QueryHelper.GetDataSource<ExhibitorEntity>()).On(dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>().EqualTo(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("exhibitor_id")).And(dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false)))
            )
            .Where(
                dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("marketId").EqualTo(Expression.Int(marketId)).And(
                    dataSource.QueryHelper.GetIsNotDeletedExpression<BrandEntity>(false))
            ).OrderBy(Ordering.Expression(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("name")).Ascending());
        
        logger.LogUserQuerying(nameof(GetExhibitorBrands), user.Id, queryBy.Explain());

        return new CbLiteDeserializingCollection<IExhibitorBrandDataModel>(dataSource.DataManager.DatabaseName, nameof(GetExhibitorBrands), queryBy, _dataModelDeserializer, logger);
    }

    /// <summary>
    /// Matches on all three keys at once: market, brand document id and owning exhibitor. It
    /// returns null when nothing matches.
    /// </summary>
    public Brand? GetBrand(int marketId, string exhibitorId, string brandId)
    {
        IWhere query = QueryBuilder
            .Select(dataSource.QueryHelper.GetSelectResults<BrandEntity>())
            .From(dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Where(
                dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("marketId").EqualTo(Expression.Int(marketId))
                    .And(dataSource.QueryHelper.GetMetaIdExpression<BrandEntity>().EqualTo(Expression.String(brandId))
                        .And(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("exhibitor_id").EqualTo(Expression.String(exhibitorId)))
                        .And(dataSource.QueryHelper.GetIsNotDeletedExpression<BrandEntity>(false))
                    )
            );

        List<Result> results = query.Execute().AllResults();
        // More than one row for the same market, brand id and exhibitor is treated as corrupt data
        // and raises InvalidDataException, which is why System.IO is imported, instead of silently
        // picking one.
        if (results.Count > 1)
        {
            throw new InvalidDataException($"Found multiple Brands with marketId: {marketId}, exhibitorId: {exhibitorId}, brandId: {brandId}");
        }
        
        Result? result = results.FirstOrDefault();
        
        if (result is null)
        {
            return null;
        }

        return dataSource.DataDeserializer.DeserializeDataEntity<BrandEntity>(result);
    }
    
    /// <summary>
    /// Looks a brand up by document id alone, ignoring market and exhibitor. If several rows came
    /// back, the first is taken without complaint.
    /// </summary>
    public Brand? GetBrand(string brandId)
    {
        var query = QueryBuilder
            .Select(dataSource.QueryHelper.GetSelectResults<BrandEntity>())
            .From(dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Where(
                dataSource.QueryHelper.GetMetaIdExpression<BrandEntity>().EqualTo(Expression.String(brandId))
                    .And(dataSource.QueryHelper.GetIsNotDeletedExpression<BrandEntity>(false)
                    )
            );
        
        using IResultSet resultSet = query.Execute();
        Result? result = resultSet.AllResults().FirstOrDefault();

        return result is not null ? dataSource.DataDeserializer.DeserializeDataEntity<BrandEntity>(result) : null;
    }
    
    /// <summary>
    /// Same lookup pattern as GetBrand(string), applied to the exhibitor collection.
    /// </summary>
    public Exhibitor? GetExhibitor(string exhibitorId)
    {
        IWhere query = QueryBuilder
            .Select(dataSource.QueryHelper.GetSelectResults<ExhibitorEntity>())
            .From(dataSource.QueryHelper.GetDataSource<ExhibitorEntity>())
            .Where(
                dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>().EqualTo(Expression.String(exhibitorId))
                    .And(dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false)
                    )
            );
        
        using IResultSet resultSet = query.Execute();
        Result? result = resultSet.AllResults().FirstOrDefault();

        return result is not null ? dataSource.DataDeserializer.DeserializeDataEntity<ExhibitorEntity>(result) : null;
    }

    
    /// <summary>
    /// Lists the exhibitor's non-deleted brands that are not flagged isExhibitorBrand, ordered by
    /// name. Each brand is left-joined to the given profile's plan items for that exhibitor, so
    /// plan columns are empty when the profile has none.
    /// </summary>
    public IEnumerable<IBrandDetailDataModel> GetBrandsForExhibitor(string profileId, string exhibitorId)
    {
        IExpression exhibitorMetaIdExpression = dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>();
        IExpression brandJoinExpression = exhibitorMetaIdExpression.EqualTo(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("exhibitor_id"));
        IExpression profileIdExpression = dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("profileId").EqualTo(Expression.String(profileId));
        IExpression marketPlanItemExhibitorIdExpression = dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("exhibitor_id").EqualTo(exhibitorMetaIdExpression);
        // Unlike the directory query, this has no IsValued guard. A plan item with no brand_ids
        // simply fails Contains and can only join through the isExhibitorBrand branch.
        IExpression boardIdExpression = ArrayFunction.Contains(dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("brand_ids"), dataSource.QueryHelper.GetMetaIdExpression<BrandEntity>());
        IExpression isExhibitorBrand = dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("isExhibitorBrand").EqualTo(Expression.Boolean(true));
        // Read as (brand listed in brand_ids OR brand flagged) AND exhibitor matches AND profile
        // matches. The OR is built first, so it is grouped before the two ANDs are applied.
        IExpression marketPlanItemJoinExpression =
        boardIdExpression
            .Or(isExhibitorBrand)
            .And(
                marketPlanItemExhibitorIdExpression
            )
            .And(
                profileIdExpression
            );
        
        IOrderBy query = QueryBuilder
            .Select(dataSource.QueryHelper.GetSelectResults<BrandEntity, ExhibitorEntity, MarketPlanItemEntity>())
            .From(dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Join(
                Join.InnerJoin(dataSource.QueryHelper.GetDataSource<ExhibitorEntity>()).On(brandJoinExpression.And(dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false))),
                Join.LeftOuterJoin(dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>()).On(marketPlanItemJoinExpression.And(dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false)))
            )
            .Where(
                dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("exhibitor_id").EqualTo(Expression.String(exhibitorId)).And(
                    dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("isExhibitorBrand").EqualTo(Expression.Boolean(false))).And(
                    dataSource.QueryHelper.GetIsNotDeletedExpression<BrandEntity>(false)
                )
            ).OrderBy(Ordering.Expression(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("name")).Ascending());

        // The profile id is logged in the user slot, because this method receives a profile id
        // rather than a User.
        logger.LogUserQuerying(nameof(GetBrandsForExhibitor), profileId, query.Explain());

        return new CbLiteDeserializingCollection<IBrandDetailDataModel>(dataSource.DataManager.DatabaseName, nameof(GetBrandsForExhibitor), query, _dataModelDeserializer, logger);
    }
    
    /// <summary>
    /// Counts the rows that the directory page query would produce from the same brand and
    /// exhibitor conditions. The market plan left join is not included.
    /// </summary>
    public int GetBrandsDirectoryPageItemCount(int marketId, string brandNameFilter, IList<FilterData>? filters = null)
    {
        IExpression exhibitorJoinExpression = GetExhibitorJoinExpression(filters);
        IExpression brandExpression = GetBrandExpression(marketId, brandNameFilter, filters);

        // COUNT(*) yields a single aggregate row, which GetInt(0) reads below.
        IOrderBy queryNoEng = QueryBuilder
            .Select(SelectResult.Expression(Function.Count(Expression.All())))
            .From(dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Join(
                Join.InnerJoin(dataSource.QueryHelper.GetDataSource<ExhibitorEntity>()).On(exhibitorJoinExpression)
            )
            .Where(
                brandExpression
            ).OrderBy(Ordering.Expression(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("name")).Ascending());
        
        logger.LogUserQuerying(nameof(GetBrandsDirectoryPageItemCount), null, queryNoEng.Explain());

        using IResultSet result = queryNoEng.Execute();

        Result? count = result.AllResults().FirstOrDefault();
            
        // A missing aggregate row is reported as a DataSourceException rather than as zero, unlike
        // GetExhibitorBrandCount, which falls back to 0.
        if (count is null)
        {
            throw new DataSourceException("No result found for GetBrandsDirectoryPageItemCount query.");
        }

        return count.GetInt(0);
    }

    /// <summary>
    /// Starts from the plain join (exhibitor id equals the brand's exhibitor_id, exhibitor not
    /// deleted) and appends one AND term per recognised filter. Filter names not listed in the
    /// switch are ignored. Example: filters Style{A,B} and Price Point{C} give join AND (styles
    /// contains A OR B) AND (pricePoints contains C).
    /// </summary>
    private IExpression GetExhibitorJoinExpression(IList<FilterData>? filters = null)
    {
        IExpression exhibitorJoinExpression = dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>().EqualTo(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("exhibitor_id")).And(dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false));

        if (filters is not null)
        {
            foreach (FilterData filterData in filters)
            {
                switch (filterData.Name)
                {
                    case "Style":
                        exhibitorJoinExpression = exhibitorJoinExpression.And(ConstructFilterExpressionForStringArray(filterData, dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("styles")));
                        break;
                    case "Price Point":
                        exhibitorJoinExpression = exhibitorJoinExpression.And(ConstructFilterExpressionForStringArray(filterData, dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("pricePoints")));
                        break;
                    case "Showroom Details":
                        // The "Showroom Details" filter is matched against the
                        // exhibitorBuyingPreferences array, not a showroom property.
                        exhibitorJoinExpression = exhibitorJoinExpression.And(ConstructFilterExpressionForStringArray(filterData, dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("exhibitorBuyingPreferences")));
                        break;
                    case "Product Attributes":
                        exhibitorJoinExpression = exhibitorJoinExpression.And(ConstructFilterExpressionForStringArray(filterData, dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("specialProductServiceOfferings")));
                        break;
                    case "Product Categories":
                        exhibitorJoinExpression = exhibitorJoinExpression.And(ConstructFilterExpressionForStringArray(filterData, dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("categories")));
                        break;
                    case "Locations":
                        // Locations match against showroom objects by building and floor, not
                        // against a string array, so they use the dedicated builder.
                        exhibitorJoinExpression = exhibitorJoinExpression.And(ConstructFilterExpressionForShowroomArray(filterData));
                        break;
                    case "Show Specials":
                        // Only the presence of specials matters; the filter's values are not read.
                        // An exhibitor with an empty or missing showSpecials array fails the
                        // greater-than test and is excluded.
                        exhibitorJoinExpression = exhibitorJoinExpression.And(ArrayFunction.Length(dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("showSpecials")).GreaterThan(Expression.Int(0)));
                        break;
                }
            }
        }
        return exhibitorJoinExpression;
    }

    /// <summary>
    /// Base condition: brand is in the market, its upper-cased name contains the upper-cased filter
    /// text, and it is not deleted. Example: "oak" becomes the pattern "%OAK%", which matches "Red
    /// Oak Co". An empty filter gives "%%", which matches any name. A % or _ in the filter text
    /// acts as a LIKE wildcard.
    /// </summary>
    private IExpression GetBrandExpression(int marketId, string brandNameFilter, IList<FilterData>? filters = null)
    {
        IExpression brandExpression = dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("marketId").EqualTo(Expression.Int(marketId)).And(
                                    Function.Upper(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("name")).Like(Expression.String("%" + brandNameFilter.ToUpper() + "%"))).And(
                                        dataSource.QueryHelper.GetIsNotDeletedExpression<BrandEntity>(false));

        if (filters is not null)
        {
            foreach (FilterData filterData in filters)
            {
                // "New To Market" is the only brand-level filter; every other filter name is
                // handled on the exhibitor join and ignored here.
                switch (filterData.Name)
                {
                    case "New To Market":
                        brandExpression = brandExpression.And(dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("newToMarket").EqualTo(Expression.Boolean(true)));
                        break;
                }
            }
        }

        return brandExpression;
    }

    /// <summary>
    /// Construct an OR expression that checks if the arrayPropertyExpression contains any of the values in the filterData
    /// </summary>
    private IExpression? ConstructFilterExpressionForStringArray(FilterData filter, IExpression arrayPropertyExpression)
    {
        IExpression? expression = null;
        
        // Each value contributes one Contains test. The value used is the first non-null of value,
        // longDisplayValue and shortDisplayValue. Example: value null and longDisplayValue
        // "Contemporary" test whether the array contains "Contemporary".
        foreach ((string shortDisplayValue, string longDisplayValue, string? value) in filter.Values)
        {
            IExpression filterValueExpression = ArrayFunction.Contains(arrayPropertyExpression, 
                Expression.String(value ?? longDisplayValue ?? shortDisplayValue));
            // The first term seeds the expression and later terms are OR-ed on, so with no values
            // the method returns null.
            expression = expression is null ? filterValueExpression : expression.Or(filterValueExpression);
        }

        return expression;
    }
    
    /// <summary>
    /// Construct an OR expression that checks if the arrayPropertyExpression contains any showroom object with a building id and floor in the filterData
    /// </summary>
    private IExpression? ConstructFilterExpressionForShowroomArray(FilterData filter)
    {
        IExpression? expression = null;

        // The same variable name must prefix the building and floor paths so they refer to the
        // element bound by ANY below.
        string variableName = "showroom";
        IVariableExpression showroomVariable = ArrayExpression.Variable(variableName);
        IVariableExpression showroomBuildingIdVariable = ArrayExpression.Variable(variableName+".buildingId");
        IVariableExpression showroomFloorVariable = ArrayExpression.Variable(variableName+".floor");
            
        
        // For this filter, shortDisplayValue holds the building id and longDisplayValue holds the
        // floor; the value field is not read.
        foreach ((string? shortDisplayValue, string? longDisplayValue, var _) in filter.Values)
        {
            // Both sides are lower-cased, so building ids and floors compare case-insensitively.
            IExpression buildingIdExpression = Function.Lower(showroomBuildingIdVariable).EqualTo(Function.Lower(Expression.String((shortDisplayValue))));
            IExpression floorExpression = Function.Lower(showroomFloorVariable).EqualTo(Function.Lower(Expression.String(longDisplayValue)));
            
            // One showroom must satisfy both the building test and the floor test. Example: values
            // (B1, 2) and (B3, 5) match an exhibitor with a showroom on floor 2 of B1 or one on
            // floor 5 of B3, but not one on floor 5 of B1.
            IExpression filterValueExpression = ArrayExpression.Any(showroomVariable)
                .In(dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("showrooms"))
                .Satisfies(buildingIdExpression.And(floorExpression));
            expression = expression is null ? filterValueExpression : expression.Or(filterValueExpression);
        }

        return expression;
    }
    
    /// <summary>
    /// Counts the exhibitor's non-deleted brands in the market, excluding brands flagged
    /// isExhibitorBrand, the same exclusion used by GetBrandsForExhibitor.
    /// </summary>
    public int GetExhibitorBrandCount(int marketId, string exhibitorId)
    {
        IWhere query = QueryBuilder
            .Select(SelectResult.Expression(Function.Count(Expression.All())))
            .From(dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Where(
                dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("marketId").EqualTo(Expression.Int(marketId))
                    .And(
                        dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("exhibitor_id").EqualTo(Expression.String(exhibitorId))
                    ).And(
                        dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("isExhibitorBrand").EqualTo(Expression.Boolean(false))
                    ).And(
                        dataSource.QueryHelper.GetIsNotDeletedExpression<BrandEntity>(false))
            );

        using IResultSet result = query.Execute();
        // A missing row yields 0 instead of an exception.
        var count = result.AllResults().FirstOrDefault()?.GetInt(0) ?? 0;
            
        return count;
    }

    /// <summary>
    /// Finds a non-deleted exhibitor in the market with any showroom whose floorMapId equals the
    /// argument, and reports whether the profile has a plan item for it in that market. If several
    /// exhibitors share the floor map id, only the first row is returned.
    /// </summary>
    public ExhibitorFloorMapModel? GetExhibitorByFloorMapId(string profileId, int marketId, string floorMapId)
    {
        string variableName = "showroom";
        IVariableExpression showroomsVariable = ArrayExpression.Variable(variableName);
        IVariableExpression showroomFloorMapIdVariable = ArrayExpression.Variable(variableName+ ".floorMapId");
        
        var collectionPropSelectResults = new List<ISelectResult>();
        collectionPropSelectResults.AddRange(dataSource.QueryHelper.GetSelectResults<ExhibitorEntity>());
        // Adds a column recording whether the left-joined plan item exists, which becomes
        // IsOnMarketPlan below.
        collectionPropSelectResults.Add(dataSource.QueryHelper.GetExistsSelectResult<MarketPlanItemEntity>());

        
        IExpression exhibitorMetaIdExpression = dataSource.QueryHelper.GetMetaIdExpression<ExhibitorEntity>();
        IExpression profileIdExpression = dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("profileId").EqualTo(Expression.String(profileId));
        IExpression marketIdExpression = dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("marketId").EqualTo(Expression.Int(marketId));
        IExpression marketPlanItemExhibitorIdExpression = dataSource.QueryHelper.GetPropertyExpression<MarketPlanItemEntity>("exhibitor_id").EqualTo(exhibitorMetaIdExpression);

        IExpression marketPlanItemJoinExpression =
        marketPlanItemExhibitorIdExpression
            .And(profileIdExpression)
            .And(marketIdExpression);
            
        // Grouping by exhibitor id collapses several matching plan items for one exhibitor into a
        // single row, so the exhibitor is not repeated.
        IGroupBy query = QueryBuilder
            .Select(collectionPropSelectResults.ToArray())
            .From(dataSource.QueryHelper.GetDataSource<ExhibitorEntity>())
            .Join(
                Join.LeftOuterJoin(dataSource.QueryHelper.GetDataSource<MarketPlanItemEntity>()).On(marketPlanItemJoinExpression.And(dataSource.QueryHelper.GetIsNotDeletedExpression<MarketPlanItemEntity>(false)))
            )
            .Where(
                dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("marketId").EqualTo(Expression.Int(marketId)).And(
                    dataSource.QueryHelper.GetIsNotDeletedExpression<ExhibitorEntity>(false)
                ).And(
                    ArrayExpression.Any(showroomsVariable)
                    .In(dataSource.QueryHelper.GetPropertyExpression<ExhibitorEntity>("showrooms"))
                    .Satisfies(showroomFloorMapIdVariable.EqualTo(Expression.String(floorMapId)) )
                )
            ).GroupBy(exhibitorMetaIdExpression);
        
        // No user id is passed to the log, even though a profile id is available here.
        logger.LogUserQuerying(nameof(GetExhibitorByFloorMapId), null, query.Explain());

        using IResultSet result = query.Execute();

        Result? exhibitorResult = result.AllResults().FirstOrDefault();

        if (exhibitorResult is null)
        {
            return null;
        }

        var exhibitor = dataSource.DataDeserializer.DeserializeDataEntity<ExhibitorEntity>(exhibitorResult);

        // A row that cannot be turned into an exhibitor is reported as not found, the same as no
        // row.
        if (exhibitor is null)
        {
            return null;
        }

        return new ExhibitorFloorMapModel
        {
            Exhibitor = exhibitor,
            IsOnMarketPlan = dataSource.DataDeserializer.DeserializeDataEntityExists<MarketPlanItemEntity>(exhibitorResult)
        };
    }

    /// <summary>
    /// Returns id and name pairs for the market's non-deleted brands that are not flagged
    /// isExhibitorBrand, in no stated order because the query has no ORDER BY.
    /// </summary>
    public IEnumerable<BrandName?> GetBrandNames(int marketId)
    {
        // The collection name is needed to qualify Meta.ID, since the meta id is selected directly
        // instead of through the query helper.
        CollectionMetadata brandCollectionMetadata = dataSource.DataManager.GetCollectionMetadata<BrandEntity>();
        string brandIdAlias = "brandId";
        string brandNameAlias = "name";

        IWhere query = QueryBuilder
            .Select(SelectResult.Expression(Meta.ID.From(brandCollectionMetadata.Name)).As(brandIdAlias),
                SelectResult.Property("name").As(brandNameAlias))
            .From(dataSource.QueryHelper.GetDataSource<BrandEntity>())
            .Where(
                dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("marketId").EqualTo(Expression.Int(marketId)).And(
                    dataSource.QueryHelper.GetPropertyExpression<BrandEntity>("isExhibitorBrand").EqualTo(Expression.Boolean(false))).And(
                    dataSource.QueryHelper.GetIsNotDeletedExpression<BrandEntity>(false)
                )
            );

        var brandNames = new List<BrandName>();

        using IResultSet result = query.Execute();

        foreach (Result res in result.AllResults())
        {
            var id = res.GetString(brandIdAlias);
            var name = res.GetString(brandNameAlias);
            
            // Rows with a missing or empty id or name are skipped, so the returned list never
            // contains null entries despite the nullable element type.
            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name))
            {
                brandNames.Add(new BrandName
                {
                    Id = id,
                    Name = name
                });
            }
        }
        return brandNames;
    }
}

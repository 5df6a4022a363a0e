/*
 * Reads and saves product scan documents in the Couchbase Lite database; unlike the other
 * repositories it executes its query itself and returns plain ProductScan objects, relying on
 * ProductScanEntity being usable as a ProductScan.
 */
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Deserializables;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Exceptions;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

public class ProductScanRepository : IProductScanRepository
{
    private readonly IDataSource _dataSource;
    private readonly ILogger<ProductScanRepository> _logger;

    public ProductScanRepository([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource, ILogger<ProductScanRepository> logger)
    {
        _dataSource = dataSource;
        _logger = logger;
    }

    public ProductScan? GetProductScan(string productScanId)
    {
        var document = _dataSource.Get<ProductScanEntity>(productScanId);

        // The stored entity is returned as a ProductScan; an id with no document gives null.
        return document is null ? null : document;
    }

    public IEnumerable<ProductScan> GetProductScans(string marketPlanItemId)
    {
        // Lists the live scans for one market plan item, sorted by the nested product.name
        // property ascending.
        var query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<ProductScanEntity>())
                                .From(_dataSource.QueryHelper.GetDataSource<ProductScanEntity>())
                                .Where(_dataSource.QueryHelper.GetPropertyExpression<ProductScanEntity>(nameof(ProductScanEntity.marketPlanItem_id))
                                                .EqualTo(Expression.String(marketPlanItemId))
                                            .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<ProductScanEntity>(false)))
                                .OrderBy(Ordering.Expression(_dataSource.QueryHelper.GetPropertyExpression<ProductScanEntity>("product.name"))
                                                 .Ascending());

        // The query runs here and the result set is disposed when the method returns, so the list
        // is fully built before that; rows the entity deserializer returns null for are left out.
        using var resultSet = query.Execute();
        var productScans = new List<ProductScan>();

        foreach (var result in resultSet.AllResults())
        {
            var productScan = _dataSource.DataDeserializer.DeserializeDataEntity<ProductScanEntity>(result);

            if (productScan is not null)
            {
                productScans.Add(productScan);
            }
        }

        return productScans;
    }

    public ProductScan SaveProductScan(ProductScan productScan)
    {
        // Only market id, profile id, market plan item id and the four product fields are copied
        // into the new entity; other values on the given scan are not saved. A scan with no
        // product is saved with a null product.
        ProductSerializeable? productSerializeable = null;

        if (productScan.product is not null)
        {
            productSerializeable = new ProductSerializeable
            {
                sku = productScan.product.sku,
                name = productScan.product.name,
                description = productScan.product.description,
                imageUrls = productScan.product.imageUrls
            };
        }

        var metaId = _dataSource.DataManager.Save(new ProductScanEntity
        {
            marketId = productScan.marketId,
            profileId = productScan.profileId,
            marketPlanItem_id = productScan.marketPlanItem_id,
            product = productSerializeable
        });

        // The saved document is read back by the id Save returned, so the caller gets what was
        // stored; if that read finds nothing, DataSourceException is thrown.
        var savedProductScan = _dataSource.Get<ProductScanEntity>(metaId);

        return savedProductScan ?? throw new DataSourceException("Failed to retrieve ProductScan after saving it.");
    }
}

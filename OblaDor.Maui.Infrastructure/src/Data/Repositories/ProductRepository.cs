/*
 * Saves products to the keyed Couchbase Lite data source and returns them as read back from
 * storage. SaveProduct copies the incoming model into a new entity and saves it to get a document
 * id. It then loads that document by id, so the caller gets the stored state rather than its own
 * input.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Exceptions;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace OblaDor.Maui.Infrastructure.Data.Repositories
{
    public class ProductRepository : IProductRepository
    {
        private readonly IDataSource _dataSource;
        private readonly IDataModelDeserializer _dataModelDeserializer;
        private readonly ILogger<ProductRepository> _logger;

        /// <summary>
        /// The keyed attribute selects the data source registered under that key in the service
        /// container.
        /// </summary>
        public ProductRepository(
            [FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource,
            IDataModelDeserializer dataModelDeserializer,
            ILogger<ProductRepository> logger
        )
        {
            _dataSource = dataSource;
            _dataModelDeserializer = dataModelDeserializer;
            _logger = logger;
        }

        public ProductItem SaveProduct(ProductItem product)
        {
            // A new entity is built from the model's fields, so the caller's object itself is
            // never passed to the data manager.
            var docId = _dataSource.DataManager.Save(new ProductEntity
            {
                sku = product.sku,
                profileId = product.profileId,
                marketId = product.marketId,
                name = product.name,
                description = product.description,
                imageUrl = product.imageUrl,
                exhibitorCoreBrandId = product.exhibitorCoreBrandId
            });

            var result = _dataSource.Get<ProductEntity>(docId);

            // If the document can't be read back after saving, a DataSourceException is thrown
            // instead of returning null.
            return result ?? throw new DataSourceException("Failed to retrieve ProductItem after saving it.");
        }
    }
}

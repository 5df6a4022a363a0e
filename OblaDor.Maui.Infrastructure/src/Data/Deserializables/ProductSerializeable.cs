/*
 * Moves a product between a stored row and a ProductSerializeable. Deserialize reads sku, name,
 * description and the imageUrls string list, and Serialize writes the same four keys, so the two
 * methods form a round trip.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Deserializables
{
    public class ProductSerializeable : Product, global::Extensions.CouchbaseLite.Models.IDataSerializable, global::Extensions.CouchbaseLite.Models.IDataDeserializable
    {
        public global::Extensions.CouchbaseLite.Models.IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            // A null row gives null, and imageUrls is parsed as a string list rather than a single
            // string.
            var result =
                row != null
                    ? new ProductSerializeable
                    {
                        sku = row.GetDataEntityString(nameof(Product.sku)),
                        name = row.GetDataEntityString(nameof(Product.name)),
                        description = row.GetDataEntityString(nameof(Product.description)),
                        imageUrls = row.ParseStringArray(nameof(Product.imageUrls))
                    }
                    : null;

            return result;
        }

        /// <summary>
        /// Keys equal those Deserialize reads because both use nameof, so renaming a Product
        /// property changes both sides together.
        /// </summary>
        public IDictionary<string, object> Serialize()
        {
            var result =
                new Dictionary<string, object>
                {
                    [nameof(Product.sku)] = sku,
                    [nameof(Product.name)] = name,
                    [nameof(Product.description)] = description,
                    [nameof(Product.imageUrls)] = imageUrls
                };

            return result;
        }
    }
}

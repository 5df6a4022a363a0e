/*
 * Declares storage operations for saving one product and fetching products by profile and market.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories
{
    public interface IProductRepository
    {
        ProductItem SaveProduct(ProductItem product);
        ProductItem[] GetProducts(string profileId, int marketId);
    }
}

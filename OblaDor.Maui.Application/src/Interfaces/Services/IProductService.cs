using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

/// <summary>
/// Product details for a scanned item.
/// </summary>
public interface IProductService
{
    /// <summary>
    /// Get product information from CalrorenOblaDorApi
    /// </summary>
    /// <returns>Product information</returns>
    Task<Product?> GetProduct(
        string exhibitorCoreBrandId,
        string sku,
        int ChannelId,
        CancellationToken cancellationToken = default);
}

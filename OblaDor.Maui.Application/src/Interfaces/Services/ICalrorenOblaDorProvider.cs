/*
 * Async product data lookup by brand id, SKU and channel. The result may be null, and cancellation
 * is optional.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface ICalrorenOblaDorProvider
{
    Task<Product?> RetrieveProductDataAsync(
        string exhibitorCoreBrandId,
        string sku,
        int channelId,
        CancellationToken cancellationToken = default);
}

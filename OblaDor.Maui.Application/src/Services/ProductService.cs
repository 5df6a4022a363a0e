/*
 * Fetches product data by brand, SKU and channel from the provider, then replaces the product's
 * image URLs with the array the validator returns.
 */
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Services;

public class ProductService : IProductService
{
    private readonly ICalrorenOblaDorProvider _calrorenOblaDorProvider;
    private readonly IImageUrlValidatorProvider _imageUrlValidator;

    public ProductService(ICalrorenOblaDorProvider calrorenOblaDorProvider, IImageUrlValidatorProvider imageUrlValidator)
    {
        _calrorenOblaDorProvider = calrorenOblaDorProvider;
        _imageUrlValidator = imageUrlValidator;
    }

    public async Task<Product> GetProduct(string exhibitorCoreBrandId, string sku, int ChannelId, CancellationToken cancellationToken = default)
    {
        var productResult = await _calrorenOblaDorProvider.RetrieveProductDataAsync(exhibitorCoreBrandId, sku, ChannelId, cancellationToken);

        // Validation runs only when there is at least one URL; a null result, or a null or empty
        // array, is returned untouched.
        if (productResult?.imageUrls?.Length > 0)
        {
            productResult.imageUrls = await _imageUrlValidator.ValidateImageUrlsAsync(productResult.imageUrls, cancellationToken);
        }

        return productResult;
    }
}

using System.Text.Json.Serialization;

namespace OblaDor.Maui.Infrastructure.HttpClients.CalrorenOblaDorHttpClient;

/// <summary>
/// Response containing product data from CALROREN OblaDor API.
/// </summary>
public class ProductDataResponse
{
    /// <summary>
    /// Gets or sets the product SKU.
    /// </summary>
    [JsonPropertyName("productSku")]
    public string? ProductSku { get; set; }

    /// <summary>
    /// Gets or sets the localized product name.
    /// </summary>
    [JsonPropertyName("name")]
    public string? ProductName { get; set; }

    /// <summary>
    /// Gets or sets the localized product description.
    /// </summary>
    [JsonPropertyName("description")]
    public string? Description { get; set; }

    /// <summary>
    /// Gets or sets the collection of product images associated with the product.
    /// </summary>
    [JsonPropertyName("productImages")]
    public IReadOnlyList<ProductDataProductImageResponse> ProductImages { get; set; } = [];
}

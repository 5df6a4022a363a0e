using System.Text.Json.Serialization;

namespace OblaDor.Maui.Infrastructure.HttpClients.CalrorenOblaDorHttpClient;

/// <summary>
/// Response containing product image details from CALROREN OblaDor API.
/// </summary>
public class ProductDataProductImageResponse
{
    /// <summary>
    /// Gets or sets the image URL.
    /// </summary>
    [JsonPropertyName("url")]
    public string? Url { get; set; }

    /// <summary>
    /// Gets or sets the image priority; images with lower values come first.
    /// </summary>
    [JsonPropertyName("imagePriority")]
    public int ImagePriority { get; set; }
}

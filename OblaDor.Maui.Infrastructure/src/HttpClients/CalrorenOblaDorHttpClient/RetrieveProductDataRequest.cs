using System.Text.Json.Serialization;

namespace OblaDor.Maui.Infrastructure.HttpClients.CalrorenOblaDorHttpClient;

/// <summary>
/// Request to retrieve product data from CALROREN OblaDor API.
/// </summary>
public class RetrieveProductDataRequest
{
    /// <summary>
    /// Gets or sets the exhibitor's unique identifier in the CRM system.
    /// </summary>
    [JsonPropertyName("exhibitorCrmId")]
    public string ExhibitorCrmId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the product SKU (StockKeepingUnit defined in the CALROREN CRM).
    /// </summary>
    [JsonPropertyName("productSku")]
    public string ProductSku { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the channel identifier to target specific data configurations.
    /// </summary>
    [JsonPropertyName("channelId")]
    public int ChannelId { get; set; }
}

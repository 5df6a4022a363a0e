/*
 * Fetches product data for an exhibitor, SKU and channel by POSTing a JSON request to a remote
 * API, then maps the first returned record to a Product. The named HttpClient comes from the
 * factory, so its base address and handlers are set wherever that name is registered. A 404 or an
 * empty result list yields default. Other failure statuses throw, and every exception is logged
 * with the request keys and rethrown.
 */
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace OblaDor.Maui.Infrastructure.HttpClients.CalrorenOblaDorHttpClient;

public class CalrorenOblaDorHttpClient : ICalrorenOblaDorProvider
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<CalrorenOblaDorHttpClient> _logger;
    /// <summary>
    /// Case-insensitive matching applies to both writing the request and reading the response,
    /// while the DTOs' JsonPropertyName attributes still fix the wire names.
    /// </summary>
    private readonly JsonSerializerOptions _jsonOptions;

    public CalrorenOblaDorHttpClient(
        IHttpClientFactory httpClientFactory,
        ILogger<CalrorenOblaDorHttpClient> logger)
    {
        // This name must match the registration name, or the factory hands back a client without
        // the configured base address and handlers.
        _httpClient = httpClientFactory.CreateClient("CalrorenOblaDorHttpClient");
        _logger = logger;
        _jsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };
    }

    /// <summary>
    /// Retrieves product data from the CALROREN OblaDor API for a specific exhibitor and product SKU.
    /// </summary>
    /// <param name="exhibitorCoreBrandId">The unique identifier of the exhibitor in the CRM system.</param>
    /// <param name="sku">The product SKU (StockKeepingUnit defined in CALROREN CRM).</param>
    /// <param name="channelId">The channel identifier to target specific data configurations.</param>
    /// <param name="cancellationToken">Cancellation token for the async operation.</param>
    /// <returns>The product data if found; otherwise, null.</returns>
    /// <exception cref="HttpRequestException">Thrown when the HTTP request fails.</exception>
    /// <exception cref="JsonException">Thrown when the response cannot be deserialized.</exception>
    public async Task<Product> RetrieveProductDataAsync(string exhibitorCoreBrandId, string sku, int channelId, CancellationToken cancellationToken)
    {
        try
        {
            var request = new RetrieveProductDataRequest
            {
                ExhibitorCrmId = exhibitorCoreBrandId,
                ProductSku = sku,
                ChannelId = channelId
            };

            // The path is relative, so it resolves against the named client's base address.
            var response = await _httpClient.PostAsJsonAsync("/api/RetrieveProductData", request, _jsonOptions, cancellationToken)
                .ConfigureAwait(false);

            // A 404 is checked before EnsureSuccessStatusCode so that a missing product returns
            // default instead of throwing.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                _logger.LogWarning(
                    "Product data not found for exhibitorCoreBrandId:{ExhibitorCoreBrandId} sku:{Sku} channelId:{ChannelId}",
                    exhibitorCoreBrandId, sku, channelId);
                return default;
            }

            _ = response.EnsureSuccessStatusCode();

            var results = await response.Content.ReadFromJsonAsync<List<ProductDataResponse>>(_jsonOptions, cancellationToken)
                .ConfigureAwait(false);
            // The API answers with a list and only its first element is used, so a null body and
            // an empty list both lead to the warning below.
            var result = results?.FirstOrDefault();

            if (result is null)
            {
                _logger.LogWarning(
                    "No product data found for exhibitorCoreBrandId:{ExhibitorCoreBrandId} sku:{Sku} channelId:{ChannelId}",
                    exhibitorCoreBrandId, sku, channelId);
                return default;
            }

            // Missing text fields become empty strings, and images are sorted ascending by
            // ImagePriority, so priority 1 precedes 2, with their possibly null Url values copied
            // unchanged.
            return new Product
            {
                sku = result.ProductSku ?? string.Empty,
                name = result.ProductName ?? string.Empty,
                description = result.Description ?? string.Empty,
                imageUrls = result.ProductImages
                    .OrderBy(img => img.ImagePriority)
                    .Select(img => img.Url)
                    .ToArray()
            };
        }
        catch (HttpRequestException ex)
        {
            // The status code is logged when the exception carries one, and the bare throw keeps
            // the original stack trace.
            _logger.LogError(ex, "HTTP error occurred while retrieving product data for exhibitorCoreBrandId:{ExhibitorCoreBrandId} sku:{Sku} channelId:{ChannelId} statusCode:{StatusCode}",
                exhibitorCoreBrandId, sku, channelId, ex.StatusCode);
            throw;
        }
        catch (Exception ex)
        {
            // This also catches JSON failures and cancellation, logging them before rethrowing.
            _logger.LogError(ex, "Error retrieving product data for exhibitorCoreBrandId:{ExhibitorCoreBrandId} sku:{Sku} channelId:{ChannelId}",
                exhibitorCoreBrandId, sku, channelId);
            throw;
        }
    }
}

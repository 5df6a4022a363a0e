using OblaDor.Maui.Application.Interfaces.Services;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.HttpClients.ImageUrlValidatorHttpClient;

public class ImageUrlValidatorHttpClient : IImageUrlValidatorProvider
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<ImageUrlValidatorHttpClient> _logger;

    public ImageUrlValidatorHttpClient(
        IHttpClientFactory httpClientFactory,
        ILogger<ImageUrlValidatorHttpClient> logger)
    {
        _httpClient = httpClientFactory.CreateClient("ImageUrlValidatorHttpClient");
        _logger = logger;
    }

    /// <summary>
    /// Validates image URLs using HTTP HEAD requests and returns only accessible URLs with HTTP 200 status.
    /// Filters out null or whitespace URLs, and any URLs that are inaccessible or return non-200 status codes.
    /// </summary>
    /// <param name="imageUrls">Array of image URLs to validate</param>
    /// <param name="cancellationToken">Cancellation token for async operation</param>
    /// <returns>Array containing only valid, accessible image URLs</returns>
    public async Task<string[]> ValidateImageUrlsAsync(string[] imageUrls, CancellationToken cancellationToken = default)
    {
        // Input order is kept, and duplicate URLs are checked and returned once per occurrence.
        var validImageUrls = new List<string>();

        // URLs are checked one at a time, so total time grows with the array length and each
        // per-request timeout.
        foreach (var imageUrl in imageUrls)
        {
            // Check cancellation at the start of each iteration
            cancellationToken.ThrowIfCancellationRequested();

            // Handle null or empty strings - skip them silently
            if (string.IsNullOrWhiteSpace(imageUrl))
            {
                _logger.LogDebug("Skipping null or whitespace image URL");
                continue;
            }

            try
            {
                // Use HEAD request to check URL accessibility without downloading content
                using var request = new HttpRequestMessage(HttpMethod.Head, imageUrl);
                // A relative or malformed URL throws here and is logged as unexpected, not
                // rethrown.
                using var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

                // Only include URLs that return HTTP 200 OK
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Redirects are followed by the handler, so a URL that redirects to a 200
                    // counts as valid.
                    validImageUrls.Add(imageUrl);
                    _logger.LogDebug("Image URL validated successfully: {ImageUrl}", imageUrl);
                }
                else
                {
                    _logger.LogWarning("Image URL returned non-200 status {StatusCode}: {ImageUrl}",
                        response.StatusCode, imageUrl);
                }
            }
            catch (HttpRequestException httpEx)
            {
                // Log and continue - treat as invalid URL
                _logger.LogWarning(httpEx, "HTTP error validating image URL: {ImageUrl} StatusCode: {StatusCode}",
                    imageUrl, httpEx.StatusCode);
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                // Log and continue - treat as invalid URL due to timeout
                _logger.LogWarning(ex, "Request timeout validating image URL: {ImageUrl}", imageUrl);
            }
            catch (Exception ex)
            {
                // Log any other exceptions and continue - treat as invalid URL
                _logger.LogError(ex, "Unexpected error validating image URL: {ImageUrl}", imageUrl);
            }
        }

        // The total includes skipped blank entries, so with 5 inputs, 1 blank and 3 reachable this
        // logs 3 of 5.
        _logger.LogInformation("Validated {ValidCount} of {TotalCount} image URLs",
            validImageUrls.Count, imageUrls.Length);

        return [.. validImageUrls];
    }
}

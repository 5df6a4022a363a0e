namespace OblaDor.Maui.Application.Interfaces.Services;

/// <summary>
/// Checks which image links work before they are shown.
/// </summary>
public interface IImageUrlValidatorProvider
{
    /// <summary>
    /// Validates image urls
    /// </summary>
    /// <param name="imageUrls">Image URLs to validate</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Validated working image urls from provided list. If none of image url is valid return empty array</returns>
    Task<string[]> ValidateImageUrlsAsync(
        string[] imageUrls,
        CancellationToken cancellationToken = default);
}

namespace OblaDor.Maui.Application.Models;

/// <summary>
/// Result of checking whether an app update is required.
/// </summary>
/// <param name="Required">Whether an update is required to continue.</param>
/// <param name="MinVersion">The minimum version required (if any).</param>
/// <param name="Message">User-facing message (if any).</param>
/// <param name="StoreUrl">Optional deep-link URL to the app's store page.</param>
public sealed record UpgradeRequirementResult(
    bool Required,
    string? MinVersion,
    string? Message,
    string? StoreUrl)
{
    /// <summary>
    /// Gets a shared result indicating no upgrade is required.
    /// </summary>
    public static readonly UpgradeRequirementResult NotRequired = new(
        false,
        null,
        null,
        null);

    /// <summary>
    /// Gets a value indicating whether a store URL is available.
    /// </summary>
    public bool HasStoreUrl => !string.IsNullOrWhiteSpace(StoreUrl);

    /// <summary>
    /// Creates a result indicating that an update is required.
    /// </summary>
    /// <param name="minVersion">The minimum version required.</param>
    /// <param name="message">The user-facing message.</param>
    /// <param name="storeUrl">Optional store URL.</param>
    /// <returns>A required upgrade result.</returns>
    public static UpgradeRequirementResult CreateRequired(
        string minVersion,
        string message,
        string? storeUrl) =>
        new(
            Required: true,
            MinVersion: minVersion,
            Message: message,
            StoreUrl: storeUrl);
}

using OblaDor.Maui.Application.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

/// <summary>
/// Upgrade requirement data provider
/// </summary>
public interface IUpgradeRequirementService
{
    /// <summary>
    /// Initialize requirement data and check for required upgrade
    /// </summary>
    /// <returns>Result of requirement check</returns>
    Task<UpgradeRequirementResult> InitializeAndCheckAsync();

    /// <summary>
    /// Check if current application version matches required version.
    /// This function don't need async/await check because it used memory cache.
    /// This function also don't get data from device until <see cref="InitializeAndCheckAsync"/> function is called
    /// </summary>
    /// <param name="currentVersion">Current application version</param>
    /// <param name="platform">Device platform ("iOS", "Android", "WinUI")</param>
    /// <returns>Result of requirement check</returns>
    UpgradeRequirementResult CheckRequirement(string currentVersion, string platform);

    /// <summary>
    /// Refresh requirement result without async/await.
    /// </summary>
    /// <param name="currentVersion">Current app version</param>
    /// <param name="platform">Device platform ("iOS", "Android", "WinUI")</param>
    /// <returns>Result of requirement check</returns>
    UpgradeRequirementResult ReCheckRequirement(string currentVersion, string platform);
}

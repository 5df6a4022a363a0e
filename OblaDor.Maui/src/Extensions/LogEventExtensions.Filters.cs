/*
 * Extension methods that give the filter helpers named log calls: two pass a prepared message at
 * Debug level, one warns about a rejected query value.
 */
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Extensions;

/// <summary>
/// Log events of the filter helpers (FilterHelper, FilterDataExtensions).
/// </summary>
public static partial class LogEventExtensions
{
    /// <summary>
    /// The whole text goes in as one structured Message property.
    /// </summary>
    public static void LogToDataListResult(this ILogger logger, string message) =>
        logger.LogDebug("{Message}", message);

    public static void LogGetSelectedFilterDatasResult(this ILogger logger, string message) =>
        logger.LogDebug("{Message}", message);

    public static void LogInvalidFilterValueInQueryParameter(this ILogger logger, string value, string queryKey) =>
        logger.LogWarning("Invalid filter value {Value} in query parameter {QueryKey}", value, queryKey);
}

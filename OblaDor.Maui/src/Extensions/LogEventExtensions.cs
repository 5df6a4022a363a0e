/*
 * Extension methods on ILogger that give each app log event a fixed level: collection changes at
 * Trace, brand-plan additions and OneSignal startup at Information. The first two use templates
 * from LoggingConstants, and the last writes its template inline.
 */
using System.Collections.Specialized;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Extensions;

/// <summary>
/// The app's log events, written with the templates in LoggingConstants.
/// </summary>
public static partial class LogEventExtensions
{
    public static void LogCollectionChanged(this ILogger logger, NotifyCollectionChangedEventArgs args)
    {
        // The event args go in as a single template argument.
        logger.LogTrace(LoggingConstants.CollectionChanged, args);
    }

    public static void LogBrandAddedToPlan(this ILogger logger, string profileId, int marketId, string exhibitorId, string brandId)
    {
        logger.LogInformation(LoggingConstants.BrandAddedToPlan, profileId, marketId, exhibitorId, brandId);
    }

    public static void LogOneSignalInitialized(this ILogger logger, string appId, string? oneSignalId, string? subscriptionId, string? token, bool? optedIn)
    {
        // The nullable values are passed unchanged, so this event is still written before
        // OneSignal has assigned an id, subscription or opt-in state.
        logger.LogInformation("OneSignalInitialized - appId:{@appId} oneSignalId:{@oneSignalId} subscriptionId:{@subscriptionId} token:{@token} optedIn:{@optedIn}",
            appId, oneSignalId, subscriptionId, token, optedIn);
    }
}

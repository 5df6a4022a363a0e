/*
 * Wraps each app logging event in an extension method on ILogger, so callers pass typed values
 * instead of repeating the message templates held in LoggingConstants. Each method uses a fixed
 * level. Data-source, app-state, user and authentication events are information, queries,
 * navigation and blob-photo watching are debug, and cached credentials for several accounts are a
 * warning. Arguments fill template placeholders by position, so their order must follow each
 * template.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Core.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Identity.Client;

namespace OblaDor.Maui.Infrastructure.Logging;

public static class ILoggerExtensions
{
    public static void LogInitializingDataSource(this ILogger logger)
    {
        logger.LogInformation(LoggingConstants.InitializingDataSource);
    }

    public static void LogInitializedDataSource(this ILogger logger, string databaseInfo)
    {
        logger.LogInformation(LoggingConstants.InitializedDataSource, databaseInfo);
    }

    public static void LogAppStateChanged(this ILogger logger, AppState appState)
    {
        logger.LogInformation(LoggingConstants.AppStateChangedTemplate, appState);
    }

    public static void LogUserChanged(this ILogger logger, User fromUser, User toUser)
    {
        logger.LogInformation(
            LoggingConstants.UserChangedMessageTemplate,
            fromUser,
            toUser
        );
    }

    public static void LogUserAuthenticatingToDataSource(this ILogger logger, User user)
    {
        // Throws ArgumentNullException before anything is written, so a missing user fails the
        // call instead of logging a null value.
        ArgumentNullException.ThrowIfNull(user);

        logger.LogInformation(
            LoggingConstants.UserAuthenticatingToDataSourceTemplate,
            user
        );
    }

    public static void LogUserAuthenticatedToDataSource(this ILogger logger, User user)
    {
        // Same null check as the authenticating step, while LogUserChanged and the blob-photo
        // methods pass their users unchecked.
        ArgumentNullException.ThrowIfNull(user);

        logger.LogInformation(LoggingConstants.UserAuthenticatedToDataSourceTemplate, user);
    }

    /// <summary>
    /// Takes no user, so the template receives no arguments, and the deauthenticated step below
    /// works the same way.
    /// </summary>
    public static void LogUserDeauthenticatingToDataSource(this ILogger logger)
    {
        logger.LogInformation(LoggingConstants.UserDeauthenticatingToDataSourceTemplate);
    }

    public static void LogUserDeauthenticatedToDataSource(this ILogger logger)
    {
        logger.LogInformation(LoggingConstants.UserDeauthenticatedToDataSourceTemplate);
    }

    public static void LogAnonymousQuerying(this ILogger logger, string name, string explain)
    {
        logger.LogDebug(LoggingConstants.AnonymousQueryingTemplate, name, explain);
    }

    /// <summary>
    /// The profile id sits between name and explain because values fill placeholders in argument
    /// order, so swapping them would mislabel the logged fields.
    /// </summary>
    public static void LogUserQuerying(
        this ILogger logger,
        string name,
        string profileId,
        string explain)
    {
        logger.LogDebug(LoggingConstants.UserQueryingTemplate, name, profileId, explain);
    }

    public static void LogAppNavigationPush(this ILogger logger, string type)
    {
        logger.LogDebug(LoggingConstants.AppNavigationPushTemplate, type);
    }

    public static void LogAppNavigationPop(this ILogger logger, string currentLocation)
    {
        logger.LogDebug(LoggingConstants.AppNavigationPopTemplate, currentLocation);
    }

    public static void LogAppShellNavigating(this ILogger logger, string url)
    {
        logger.LogDebug(LoggingConstants.AppShellNavigatingTemplate, url);
    }

    /// <summary>
    /// Logged as a warning, so it still appears when the minimum level is raised above information.
    /// </summary>
    public static void LogMultipleAccountCredentialsExistInCacheWarning(
        this ILogger logger,
        string debugInfo)
    {
        logger.LogWarning(LoggingConstants.MultipleAccountCredentialsExistInCacheWarning, debugInfo);
    }

    public static void LogAuthenticationResultMetadataInformation(
        this ILogger logger,
        string useCase,
        AuthenticationResultMetadata? authResultMetadata)
    {
        // The metadata may be null and is passed through unchanged, leaving the template to render
        // a null value.
        logger.LogInformation(
            LoggingConstants.AuthenticationResultMetadataTemplate,
            useCase,
            authResultMetadata
        );
    }

    public static void LogStartWatchingForProcessedBlobPhotos(
        this ILogger logger,
        int marketId,
        User user)
    {
        logger.LogDebug(
            LoggingConstants.StartWatchingForProcessedBlobPhotos,
            marketId,
            user
        );
    }

    public static void LogStopWatchingForProcessedBlobPhotos(
        this ILogger logger,
        int marketId,
        User user)
    {
        logger.LogDebug(LoggingConstants.StopWatchingForProcessedBlobPhotos, marketId, user);
    }

    public static void LogPurgedBlobPhotos(
        this ILogger logger,
        string[] metaIds,
        int marketId,
        string profileId)
    {
        // The whole metaIds array goes in as one template value, followed by the market and
        // profile ids, and the removed-photo method below passes the same three values to its own
        // template.
        logger.LogDebug(LoggingConstants.PurgedBlobPhotos, metaIds, marketId, profileId);
    }

    public static void LogRemovedBlobPhotoIdFromPhotos(
        this ILogger logger,
        string[] metaIds,
        int marketId,
        string profileId)
    {
        logger.LogDebug(LoggingConstants.RemovedBlobPhotoIdFromPhotos, metaIds, marketId, profileId);
    }
}

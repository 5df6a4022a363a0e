/*
 * Holds the message templates the infrastructure layer passes to logging calls for data-source and
 * user lifecycle, queries, navigation, authentication and blob photo watching. Each {@...}
 * placeholder is filled from the log call's arguments by position, so callers supply one argument
 * per placeholder in the order written here.
 */
namespace OblaDor.Maui.Infrastructure.Logging;

internal static class LoggingConstants
{
    public static readonly string InitializingDataSource = "Initializing data source";
    public static readonly string InitializedDataSource	= "Initialized data source: {@databaseInfo}";
    public static readonly string AppStateChangedTemplate = "App state changed: {@appState}";
    public static readonly string UserChangedMessageTemplate = "User changed from {@fromUser} to {@toUser}";
    public static readonly string UserAuthenticatingToDataSourceTemplate = "User is authenticating to data source: {@user}";
    /// <summary>
    /// Neither this nor the matching "deauthenticated" message has a placeholder, so log calls
    /// using them pass no arguments.
    /// </summary>
    public static readonly string UserDeauthenticatingToDataSourceTemplate = "User is deauthenticating to data source";
    public static readonly string UserAuthenticatedToDataSourceTemplate = "User was authenticated to data source: {@user}";
    public static readonly string UserDeauthenticatedToDataSourceTemplate = "User was deauthenticated to data source";
    public static readonly string AnonymousQueryingTemplate = "query:{@name} is being invoked: explain:{@explain}";
    /// <summary>
    /// The extra profileId sits between name and explain, so arguments go name, profileId, explain;
    /// reusing the anonymous order would log explain as the profileId.
    /// </summary>
    public static readonly string UserQueryingTemplate = "query:{@name} is being invoked on behalf of profileId:{@profileId} explain:{@explain}";
    
    public static readonly string AppNavigationPushTemplate = "pushing {@type}";
    public static readonly string AppNavigationPopTemplate = "popping {@currentLocation}";
    public static readonly string AppShellNavigatingTemplate = "navigating to {@url}";

    public static readonly string MultipleAccountCredentialsExistInCacheWarning = "More than one account credential was found in the MSAL token cache: {@debugInfo}";
    public static readonly string AuthenticationResultMetadataTemplate = "Authentication result metadata for {@useCase}: {@authResultMetadata}";
    
    /// <summary>
    /// The start and stop messages take the same marketId and user pair, so matching entries can be
    /// correlated by those values.
    /// </summary>
    public static readonly string StartWatchingForProcessedBlobPhotos = "Starting to watch for processed blob photos for marketId {@marketId} and user {@user}";
    public static readonly string StopWatchingForProcessedBlobPhotos = "Stopping watch for processed blob photos for marketId {@marketId} and user {@user}";
    /// <summary>
    /// These messages identify the owner by profileId, not by the user object the watch messages
    /// use.
    /// </summary>
    public static readonly string PurgedBlobPhotos = "Purged blobPhoto documents {@metaIds} for marketId {@marketId} and profileId {@profileId}";
    public static readonly string RemovedBlobPhotoIdFromPhotos = "Removed blobPhoto ID from photo documents {@metaIds} for marketId {@marketId} and profileId {@profileId}";
}

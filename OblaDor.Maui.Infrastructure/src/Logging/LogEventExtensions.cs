// Ignore Spelling: Maui

using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Infrastructure.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Identity.Client;
using OneSignalSDK.DotNet.Core.Notifications;
using Serilog.Events;
using Serilog.Parsing;

// ReSharper disable TemplateIsNotCompileTimeConstantProblem

// ReSharper disable once CheckNamespace
namespace OblaDor.Maui.Infrastructure.Logging;

public static class LogEventExtensions
{
    /// <summary>
    /// IsUserChangedEvent compares against this exact text, so it matches only events logged with
    /// this very template.
    /// </summary>
    private static readonly string UserChangedMessageTemplate = "User changed from {@fromUser} to {@toUser}";

    #region PropertyValueChecks

    /// <summary>
    /// This is an ordinal, case-sensitive match on the raw template, not on the rendered message.
    /// </summary>
    public static bool IsUserChangedEvent(this LogEvent logEvent) =>
        logEvent.MessageTemplate.Text.Equals(UserChangedMessageTemplate);

    /// <summary>
    /// Matches when the named property's value starts with any of the given prefixes.
    /// </summary>
    public static bool PropertyValueStartsWith(
        this LogEvent logEvent,
        string propertyName,
        IList<string> startsWithValues
    )
    {
        if (!startsWithValues.Any())
        {
            return true; // if no values to check against then anything is True
        }

        // Once the list is non-empty, an event without the property fails the check.
        bool hasPropertyValue = logEvent.Properties.TryGetValue(propertyName, out LogEventPropertyValue? propertyValue);

        if (!hasPropertyValue)
        {
            return false;
        }

        // Scalar strings render with surrounding quotes, so a value of "OblaDor.Sync" must lose
        // them before the prefix comparison.
        string trimmedPropertyValueString = propertyValue!.ToString().Trim('"');

        // The comparison is ordinal and case-sensitive, so "oblador" does not match a value
        // starting with "OblaDor".
        bool doesPropertyValueStartWith = startsWithValues.Any(s => trimmedPropertyValueString.StartsWith(s));

        return doesPropertyValueStartWith;
        }
        /// <summary>
        /// The profileId variant below differs only by naming the user that a query runs for.
        /// </summary>
        private static readonly string AnonymousQueryingTemplate =
        "query:{@name} is being invoked: explain:{@explain}";

    private static readonly string UserQueryingTemplate =
        "query:{@name} is being invoked on behalf of profileId:{@profileId} explain:{@explain}";

    #endregion

    #region UserQuerying

    /// <summary>
    /// Both querying helpers log at Trace, so they appear only when Trace is enabled.
    /// </summary>
    public static void LogAnonymousQuerying(this ILogger logger, string name, string explain)
    {
        logger.LogTrace(AnonymousQueryingTemplate, name, explain);
    }

    public static void LogUserQuerying(
        this ILogger logger,
        string name,
        string profileId,
        string explain
    )
    {
        logger.LogTrace(UserQueryingTemplate, name, profileId, explain);
    }

    #endregion

    private static readonly string MultipleAccountCredentialsExistInCacheWarning =
        "More than one account credential was found in the MSAL token cache: {@debugInfo}";

    private static readonly string AuthenticationResultMetadataTemplate =
        "Authentication result metadata for {@useCase}: {@authResultMetadata}";

    /// <summary>
    /// RefreshLoginAsync calls this when GetAccountsAsync returns more than one account, passing a
    /// description of each one.
    /// </summary>
    public static void LogMultipleAccountCredentialsExistInCacheWarning(this ILogger logger, string debugInfo)
    {
        logger.LogWarning(MultipleAccountCredentialsExistInCacheWarning, debugInfo);
    }

    /// <summary>
    /// Logged at Information after each interactive or silent token acquisition in IdentityService,
    /// with the MSAL method name as useCase.
    /// </summary>
    public static void LogAuthenticationResultMetadataInformation(
        this ILogger logger,
        string useCase,
        AuthenticationResultMetadata authResultMetadata
    )
    {
        logger.LogInformation(AuthenticationResultMetadataTemplate, useCase, authResultMetadata);
    }

    private static readonly string SyncStatusChanged = "Sync status changed: {@syncStatus} from {@context}";

    private static readonly string StartingRefresh = "Starting refresh: {@syncStatus}";

    private static readonly string StoppingRefresh = "Stopping refresh: {@syncStatus}";

    private static readonly string SettingObservablePropertyOnMainThread =
        "Setting IsRefreshing on main thread? {@isMainThread} from context: {@context} with new isRefreshing values: {@isRefreshing}";

    /// <summary>
    /// The sync and refresh helpers log at Trace, while the pause and resume helpers log at Debug.
    /// </summary>
    public static void LogSyncStatusChanged(this ILogger logger, SyncStatus syncStatus, string context)
    {
        logger.LogTrace(SyncStatusChanged, syncStatus, context);
    }

    public static void LogStartingRefresh(this ILogger logger, SyncStatus syncStatus)
    {
        logger.LogTrace(StartingRefresh, syncStatus);
    }

    public static void LogStoppingRefresh(this ILogger logger, SyncStatus syncStatus)
    {
        logger.LogTrace(StoppingRefresh, syncStatus);
    }    
    
    /// <summary>
    /// Because isRefreshing is params, callers may pass any number of values, including none. The
    /// bool? array is one argument that fills the third hole.
    /// </summary>
    public static void LogSettingObservablePropertyOnMainThread(this ILogger logger, bool isMainThread, string context, params bool?[] isRefreshing)
    {
        logger.LogTrace(SettingObservablePropertyOnMainThread, isMainThread, context, isRefreshing);
    }

    private static readonly string RestartingOneShot = "Restarting one shot: {@oneShotName}";

    /// <summary>
    /// These four templates have no holes, so their helpers pass no arguments.
    /// </summary>
    private static readonly string SyncServicePausing = "SyncService Pausing";
    private static readonly string SyncServicePaused = "SyncService Paused";
    private static readonly string SyncServiceResuming = "SyncService Resuming";
    private static readonly string SyncServiceResumed = "SyncService Resumed";

    public static void LogRestartingOneShot(this ILogger logger, string oneShotName)
    {
        logger.LogTrace(RestartingOneShot, oneShotName);
    }

    public static void LogSyncServicePausing(this ILogger logger)
    {
        logger.LogDebug(SyncServicePausing);
    }

    public static void LogSyncServicePaused(this ILogger logger)
    {
        logger.LogDebug(SyncServicePaused);
    }

    public static void LogSyncServiceResuming(this ILogger logger)
    {
        logger.LogDebug(SyncServiceResuming);
    }

    public static void LogSyncServiceResumed(this ILogger logger)
    {
        logger.LogDebug(SyncServiceResumed);
    }

    #region CriticalError

    private static readonly string CriticalError = "Critical Error in {@context}: {@error}";

    public static void LogCriticalError(this ILogger logger, string context, Exception error)
    {
        // A null error throws ArgumentNullException before anything is logged. Otherwise the
        // exception is passed as a template argument that fills {@error}.
        ArgumentNullException.ThrowIfNull(error);

        logger.LogCritical(CriticalError, context, error);
    }

    #endregion

    /// <summary>
    /// Database name, query name, row count and elapsed time each become their own property.
    /// </summary>
    private static readonly string QueryCompletedTemplate =
        "{@databaseName}: query {@queryName} completed with {@count} results in {@durationMs} ms";

    /// <summary>
    /// This is internal, so only this assembly logs query completion; durationMs is whole
    /// milliseconds.
    /// </summary>
    internal static void LogQueryCompleted(
        this ILogger logger,
        string databaseName,
        string queryName,
        int count,
        int durationMs
    )
    {
        logger.LogTrace(
            QueryCompletedTemplate,
            databaseName,
            queryName,
            count,
            durationMs
        );
    }

    /// <summary>
    /// Disposing and Disposed share the same two holes, so the start and end of one disposal log
    /// matching properties.
    /// </summary>
    private static readonly string Disposing = "Disposing {@fullName} for {@context}";
    private static readonly string Disposed = "Disposed {@fullName} for {@context}";

    /// <summary>
    /// Only the compile-time type T is named, via ToFullName, not the instance's runtime type; an
    /// object held in an interface-typed variable logs the interface name.
    /// </summary>
    public static void LogDisposing<T>(this ILogger logger, T disposable, string? context = null) where T : IDisposable
    {
        logger.LogTrace(Disposing, typeof(T).ToFullName(), context);
    }

    public static void LogDisposed<T>(this ILogger logger, T disposable, string? context = null) where T : IDisposable
    {
        logger.LogTrace(Disposed, typeof(T).ToFullName(), context);
    }

    private static readonly string ParsedDeepLinkUri = "Parsed deep link URI: {@uri} into {@navigationRoute}";

    /// <summary>
    /// Logged at Information with the raw URI string and the route it was parsed into.
    /// </summary>
    public static void LogParsedDeepLinkUri(this ILogger logger, string uriString,
        NavigationRoute navigationRoute)
    {
        logger.LogInformation(ParsedDeepLinkUri, uriString, navigationRoute);
    }

    #region Exception

    private static readonly string Exception = "Caught exception: {@exception}";

    /// <summary>
    /// Logs at Error, with the exception as the template's only argument.
    /// </summary>
    public static void LogException(this ILogger logger, Exception exception)
    {
        logger.LogError(Exception, exception);
    }

    #endregion

    private static readonly string LogTappedPushNotificationTemplate = "Push Notification tapped: {@pushNotification}";

    public static void LogTappedPushNotification(this ILogger logger, Notification pushNotification)
    {
        logger.LogInformation(LogTappedPushNotificationTemplate, pushNotification);
    }
}

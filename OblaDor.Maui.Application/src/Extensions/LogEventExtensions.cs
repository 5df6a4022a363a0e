/*
 * Gives the app's services one-call logging for watching blob photos, sign-in, user and market
 * changes, navigation, disposal, data-source start-up, sync outcomes, fire-and-forget tasks,
 * notification handling, query parsing and model creation, and each method sets its own log level.
 * The templates are static readonly fields read by the extension methods, and nothing else is
 * shared, so the helpers depend on no call order. Most methods pass their arguments straight
 * through. The exceptions are the authentication helpers, which reject a null user; the sync error
 * helpers, which pick warning or error by exception type; the disposal helpers, which log only a
 * type name; and the fire-and-forget helpers, which read the id, status and type from the task.
 */
using System;
using System.Threading.Tasks;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Exceptions;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Core.Models;
using MediatR;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Application.Extensions;

/// <summary>
/// Logging helpers that pair each app event with a fixed message template. Arguments fill the
/// placeholders by position, so the parameter order must match the placeholder order in the
/// template. The @ prefix asks structured loggers to capture objects as properties rather than
/// calling ToString.
/// </summary>
public static class LogEventExtensions
{
	// ReSharper disable InconsistentNaming
	private static readonly string StartWatchingForProcessedBlobPhotos             = "Starting to watch for processed blob photos for marketId {@marketId} and user {@user}";
	/// <summary>
	/// Has the same two placeholders as the start template, in the same order, so start and stop
	/// entries for one market and user carry matching properties.
	/// </summary>
	private static readonly string StopWatchingForProcessedBlobPhotos              = "Stopping watch for processed blob photos for marketId {@marketId} and user {@user}";
	/// <summary>
	/// metaIds fills a single placeholder even though it is an array; how its items are written out
	/// is up to the logging provider.
	/// </summary>
	private static readonly string PurgedBlobPhotos                                = "Purged blobPhoto documents {@metaIds} for marketId {@marketId} and profileId {@profileId}";
	/// <summary>
	/// Same placeholder order as the purge template: IDs first, then market, then profile.
	/// </summary>
	private static readonly string RemovedBlobPhotoIdFromPhotos                    = "Removed blobPhoto ID from photo documents {@metaIds} for marketId {@marketId} and profileId {@profileId}";
	private static readonly string UserAuthenticatingToDataSourceTemplate          = "User is authenticating to data source: {@user}";
	private static readonly string UserAuthenticatedToDataSourceTemplate           = "User was authenticated to data source: {@user}";
	/// <summary>
	/// This template and the next have no placeholders, so their helpers pass no arguments.
	/// </summary>
	private static readonly string UserDeauthenticatingToDataSourceTemplate        = "User is deauthenticating to data source";
	private static readonly string UserDeauthenticatedToDataSourceTemplate         = "User was deauthenticated to data source";
	private static readonly string UserChangedMessageTemplate                      = "User changed from {@fromUser} to {@toUser}";
	/// <summary>
	/// Three placeholders, filled in order by oldMarketId, newMarketId and navigationStacks.
	/// </summary>
	private static readonly string UserLeftMarket                                  = "User left marketId {@oldMarketId} new marketId: {@newMarketId} navigationStacks: {@navigationStacks}";
	private static readonly string AppNavigationOpenUri                            = "opening URI: {@uriString} navigateInApp: {@navigateInApp}";
	private static readonly string AppNavigationPushTemplate                       = "pushing {@type}";
	private static readonly string AppNavigationPoppingFromTemplate                = "popping all:{@all} from {@currentLocation}";
	private static readonly string SwitchingTabs                                   = "Switching tabs to {@uriString}";
	private static readonly string SwitchedTabs                                    = "Switched tabs to {@uriString}";
	private static readonly string AppStateChangedTemplate                         = "App state changed: {@appState}";
	private static readonly string RefreshingQuery                                 = "Refreshing query: {@query}";
	private static readonly string ModelParsed                                     = "{@context} received parsed instance {@index}: {@model}";
	private static readonly string AppShellNavigateAsync                           = "AppShell.NavigateAsync to {@url}";
	private static readonly string Disposing                                       = "Disposing {@fullName} for {@context}";
	private static readonly string Disposed                                        = "Disposed {@fullName} for {@context}";
	private static readonly string InitializingDataSource                          = "Initializing data source";
	private static readonly string InitializedDataSource                           = "Initialized data source: {@databaseInfo}";
	/// <summary>
	/// The asterisks are literal text in the message, not placeholders.
	/// </summary>
	private static readonly string TabNavigationStackAdjusted                      = "Page {@childRoute} popped *after* navigation. New stack contents: {@newStackContents}";
	private static readonly string PreprocessedBackNavigation                      = "Preprocessed back navigation. New parent route: {@newParentNavigationRoute}";
	private static readonly string SyncAllMarketsPageDataOneShotIncomplete         = "SyncAllMarketsPageDataOneShotAsync was incomplete.";
	private static readonly string SyncAllMarketsPageDataError                     = "SyncAllMarketsPageDataOneShotAsync error: {@exception}";
	private static readonly string SyncMarketPageDataOneShotIncomplete             = "SyncMarketPageDataOneShotAsync was incomplete.";
	private static readonly string SyncMarketPageDataError                         = "SyncMarketPageDataOneShotAsync error: {@exception}";
	/// <summary>
	/// The text is the same as LogSafeFireAndForgetTypeTemplate; the two are kept apart because one
	/// is written at error level and the other at debug level.
	/// </summary>
	private static readonly string LogSafeFireAndForgetTypeMismatchErrorTemplate   = "SafeFireAndForget - taskId:{@taskId} taskStatus:{@taskStatus} taskType:{@taskType} expectedTaskType:{@expectedTaskType} context:{@context}";
	/// <summary>
	/// Seven placeholders, with the exception type and message placed between status and task type;
	/// the faulted branch passes its arguments in exactly this order.
	/// </summary>
	private static readonly string LogSafeFireAndForgetTypeMismatchErrorFaultedTemplate = "SafeFireAndForget - taskId:{@taskId} taskStatus:{@taskStatus} ({@taskExceptionFullName} {@taskExceptionMessage}) taskType:{@taskType} expectedTaskType:{@expectedTaskType} context:{@context}";
	private static readonly string LogSafeFireAndForgetTypeTemplate               = "SafeFireAndForget - taskId:{@taskId} taskStatus:{@taskStatus} taskType:{@taskType} expectedTaskType:{@expectedTaskType} context:{@context}";
	private static readonly string LogHandlingNotificationTemplate                 = "Handling notification: {@notification}";
	private static readonly string LogHandledNotificationTemplate                  = "Handled notification: {@notification}";
	private static readonly string LogHandleNotificationErrorTemplate              = "Error handling notification: {@notification} exception: {@exception}";
	private static readonly string LogNavigatingToPendingUriTemplate               = "Navigating to pending URI: {@uriString}";
	private static readonly string LogNavigatingToPendingNavigationRouteTemplate   = "Navigating to pending navigation route: {@navigationRoute}";
	private static readonly string LogInvokingOnAuthenticationRequiredForPendingRouteCallbackTemplate = "Invoking OnAuthenticationRequiredForPendingRoute callback for pending route: {@navigationRoute}";
	private static readonly string LogNoPendingNavigationToProcessTemplate         = "No pending navigation to process.";
	/// <summary>
	/// Four placeholders, filled by query name, count, model type and duration, in that order.
	/// </summary>
	private static readonly string ParsedQueryResults                              = "Parsed query results for {@queryName} into {@count} {@modelType} instances in {@durationMs} ms";
	private static readonly string ModelCreatedTemplate                            = "Model created: {@model}";
	// ReSharper restore InconsistentNaming

	public static void LogStartWatchingForProcessedBlobPhotos(this ILogger logger, int marketId, User user)
	{
		// Trace level, because the start and stop of watching can repeat for each market and user.
		logger.LogTrace(StartWatchingForProcessedBlobPhotos, marketId, user);
	}

	/// <summary>
	/// Logs at the same trace level and with the same arguments as the start helper, so the two
	/// entries can be matched by marketId and user.
	/// </summary>
	public static void LogStopWatchingForProcessedBlobPhotos(this ILogger logger, int marketId, User user)
	{
		logger.LogTrace(StopWatchingForProcessedBlobPhotos, marketId, user);
	}

	/// <summary>
	/// Argument order metaIds, marketId, profileId matches the purge template.
	/// </summary>
	public static void LogPurgedBlobPhotos(this ILogger logger, string[] metaIds, int marketId, string profileId)
	{
		logger.LogTrace(PurgedBlobPhotos, metaIds, marketId, profileId);
	}

	public static void LogRemovedBlobPhotoIdFromPhotos(this ILogger logger, string[] metaIds, int marketId, string profileId)
	{
		logger.LogTrace(RemovedBlobPhotoIdFromPhotos, metaIds, marketId, profileId);
	}

	public static void LogUserAuthenticatingToDataSource(this ILogger logger, User user)
	{
		// A null user throws ArgumentNullException here instead of being logged as an empty value.
		ArgumentNullException.ThrowIfNull(user);

		logger.LogInformation(UserAuthenticatingToDataSourceTemplate, user);
	}

	/// <summary>
	/// Same null guard as the authenticating helper, so the user is checked before anything is
	/// written.
	/// </summary>
	public static void LogUserAuthenticatedToDataSource(this ILogger logger, User user)
	{
		ArgumentNullException.ThrowIfNull(user);

		logger.LogInformation(UserAuthenticatedToDataSourceTemplate, user);
	}

	/// <summary>
	/// Takes no user, unlike the authentication helpers, so it has nothing to guard.
	/// </summary>
	public static void LogUserDeauthenticatingToDataSource(this ILogger logger)
	{
		logger.LogInformation(UserDeauthenticatingToDataSourceTemplate);
	}

	public static void LogUserDeauthenticatedToDataSource(this ILogger logger)
	{
		logger.LogInformation(UserDeauthenticatedToDataSourceTemplate);
	}

	/// <summary>
	/// Either side may be null, for example when nobody was signed in before or nobody is signed in
	/// after.
	/// </summary>
	public static void LogUserChanged(this ILogger logger, User? fromUser, User? toUser)
	{
		logger.LogInformation(UserChangedMessageTemplate, fromUser, toUser);
	}

	/// <summary>
	/// newMarketId is null when the user leaves a market without selecting another one.
	/// </summary>
	public static void LogUserLeftMarket(this ILogger logger, int oldMarketId, int? newMarketId, string navigationStacks)
	{
		// newMarketId is an int? and is passed through as is, so a missing new market reaches the
		// template as a null value.
		logger.LogInformation(UserLeftMarket, oldMarketId, newMarketId, navigationStacks);
	}

	public static void LogAppNavigationOpenUri(this ILogger logger, string uriString, bool? navigateInApp)
	{
		// navigateInApp is a bool? and may also be null.
		logger.LogInformation(AppNavigationOpenUri, uriString, navigateInApp);
	}

	public static void LogAppNavigationPush(this ILogger logger, string type)
	{
		logger.LogInformation(AppNavigationPushTemplate, type);
	}

	/// <summary>
	/// all comes before currentLocation to match the order in the popping template.
	/// </summary>
	public static void LogAppNavigationPopppingFrom(this ILogger logger, bool all, string currentLocation)
	{
		logger.LogInformation(AppNavigationPoppingFromTemplate, all, currentLocation);
	}

	public static void LogSwitchingTabs(this ILogger logger, string uriString)
	{
		logger.LogInformation(SwitchingTabs, uriString);
	}
	
	public static void LogSwitchedTabs(this ILogger logger, string uriString)
	{
		logger.LogInformation(SwitchedTabs, uriString);
	}

	/// <summary>
	/// Trace level, unlike the navigation helpers above, which log at information level.
	/// </summary>
	public static void LogAppStateChanged(this ILogger logger, AppState appState)
	{
		logger.LogTrace(AppStateChangedTemplate, appState);
	}

	public static void LogRefreshingQuery(this ILogger logger, string query)
	{
		logger.LogTrace(RefreshingQuery, query);
	}

	/// <summary>
	/// model is typed as object, so any model type can be passed; context, index and model fill the
	/// three placeholders in that order.
	/// </summary>
	public static void LogModelParsed(this ILogger logger, string context, int index, object model)
	{
		logger.LogTrace(ModelParsed, context, index, model);
	}

	public static void LogAppShellNavigateAsync(this ILogger logger, string url)
	{
		logger.LogDebug(AppShellNavigateAsync, url);
	}

	/// <summary>
	/// Only the static type T is logged, not the runtime type, and the disposable argument itself
	/// is not written out.
	/// </summary>
	public static void LogDisposing<T>(this ILogger logger, T disposable, string? context = null)
		where T : IDisposable
	{
		// typeof(T) is fixed at the call site. For example, a disposable held in a variable typed
		// IDisposable is logged as System.IDisposable, whatever its runtime class.
		logger.LogTrace(Disposing, typeof(T).ToFullName(), context);
	}

	/// <summary>
	/// Mirrors LogDisposing, so both entries for one object carry the same type name and context.
	/// </summary>
	public static void LogDisposed<T>(this ILogger logger, T disposable, string? context = null)
		where T : IDisposable
	{
		logger.LogTrace(Disposed, typeof(T).ToFullName(), context);
	}

	public static void LogInitializingDataSource(this ILogger logger)
	{
		logger.LogInformation(InitializingDataSource);
	}

	/// <summary>
	/// databaseInfo is one preformatted string, so its contents are logged as given.
	/// </summary>
	public static void LogInitializedDataSource(this ILogger logger, string databaseInfo)
	{
		logger.LogInformation(InitializedDataSource, databaseInfo);
	}

	public static void LogTabNavigationStackAdjusted(this ILogger logger, string childRoute, string newStackContents)
	{
		logger.LogTrace(TabNavigationStackAdjusted, childRoute, newStackContents);
	}

	/// <summary>
	/// A null route is passed through unchanged, and the entry is still written.
	/// </summary>
	public static void LogPreprocessedBackNavigation(this ILogger logger, NavigationRoute? newParentNavigationRoute)
	{
		logger.LogTrace(PreprocessedBackNavigation, newParentNavigationRoute);
	}

	/// <summary>
	/// Warning level for an incomplete run, whereas a failed run is logged by the error helper
	/// below.
	/// </summary>
	public static void LogSyncAllMarketsPageDataOneShotIncomplete(this ILogger logger)
	{
		logger.LogWarning(SyncAllMarketsPageDataOneShotIncomplete);
	}

	public static void LogSyncAllMarketsPageDataError(this ILogger logger, Exception exception)
	{
		// A sync internet outage is logged as a warning and everything else as an error. The
		// template is the same at both levels.
		if (exception is SyncServiceInternetOutageException outageException)
		{
			// The exception is passed as a template argument, not as the logger's exception
			// parameter, so it is rendered into the message.
			logger.LogWarning(SyncAllMarketsPageDataError, outageException);
		}
		else
		{
			// Every other exception type, including a plain SyncServiceException, is logged at
			// error level, because the type test matches only the outage subtype.
			logger.LogError(SyncAllMarketsPageDataError, exception);
		}
	}

	/// <summary>
	/// Same warning level as the all-markets incomplete helper.
	/// </summary>
	public static void LogSyncMarketPageDataOneShotIncomplete(this ILogger logger)
	{
		logger.LogWarning(SyncMarketPageDataOneShotIncomplete);
	}

	public static void LogSyncMarketPageDataError(this ILogger logger, Exception exception)
	{
		// Same outage-versus-error split as the all-markets sync.
		if (exception is SyncServiceInternetOutageException outageException)
		{
			// Only an exception whose type is SyncServiceInternetOutageException or derives from
			// it reaches this warning.
			logger.LogWarning(SyncMarketPageDataError, outageException);
		}
		else
		{
			logger.LogError(SyncMarketPageDataError, exception);
		}
	}

	/// <summary>
	/// Called just before SafeFireAndForgetWithTypeLogging throws for a task type mismatch. The
	/// faulted variant also records the exception's type name and message.
	/// </summary>
	public static void LogSafeFireAndForgetTypeMismatchError(this ILogger logger, Task task, Type expectedTaskType, string context)
	{
		// Only a faulted task has an exception to report; cancelled, completed or still-running
		// tasks use the shorter template.
		if (task.Status == TaskStatus.Faulted)
		{
			// task.Exception is an AggregateException, so the type and message logged here are
			// those of the aggregate.
			logger.LogError(LogSafeFireAndForgetTypeMismatchErrorFaultedTemplate, 
				task.Id, task.Status, task.Exception?.GetType().FullName, task.Exception?.Message, 
				task.GetType().FullName, expectedTaskType.FullName, context);
		}
		else
		{
			// task.GetType() gives the runtime task class. For example, a Task<int> reports a full
			// name beginning with System.Threading.Tasks.Task`1, while expectedTaskType reports
			// whatever type the caller passed in.
			logger.LogError(LogSafeFireAndForgetTypeMismatchErrorTemplate, 
				task.Id, task.Status, task.GetType().FullName, expectedTaskType.FullName, context);
		}
	}

	/// <summary>
	/// Debug level, because this runs for every task handed to SafeFireAndForgetWithTypeLogging.
	/// </summary>
	public static void LogSafeFireAndForgetType(this ILogger logger, Task task, Type expectedTaskType, string context)
	{
		// Reads the same task fields as the mismatch error, so a debug entry and a later error
		// entry for one task share the same taskId.
		logger.LogDebug(LogSafeFireAndForgetTypeTemplate, 
			task.Id, task.Status, task.GetType().FullName, expectedTaskType.FullName, context);
	}

	public static void LogHandlingNotification<TNotification>(this ILogger logger, TNotification notification) 
		where TNotification : INotification
	{
		// Information level for both handling and handled, so each notification that completes
		// normally leaves a pair of entries.
		logger.LogInformation(LogHandlingNotificationTemplate, notification);
	}

	public static void LogHandledNotification<TNotification>(this ILogger logger, TNotification notification) 
		where TNotification : INotification
	{
		logger.LogInformation(LogHandledNotificationTemplate, notification);
	}

	/// <summary>
	/// Always error level, unlike the sync helpers, which lower internet outages to warnings.
	/// </summary>
	public static void LogHandleNotificationError<TNotification>(this ILogger logger, TNotification notification, Exception exception) 
		where TNotification : INotification
	{
		// The exception is rendered as a template argument, the same way as in the sync error
		// helpers.
		logger.LogError(LogHandleNotificationErrorTemplate, notification, exception);
	}

	public static void LogNavigatingToPendingUri(this ILogger logger, string uriString)
	{
		logger.LogInformation(LogNavigatingToPendingUriTemplate, uriString);
	}

	public static void LogNavigatingToPendingNavigationRoute(this ILogger logger, NavigationRoute navigationRoute)
	{
		// navigationRoute is passed whole, so the @ prefix lets structured loggers record its
		// properties.
		logger.LogInformation(LogNavigatingToPendingNavigationRouteTemplate, navigationRoute);
	}

	public static void LogInvokingOnAuthenticationRequiredForPendingRouteCallback(this ILogger logger, NavigationRoute navigationRoute)
	{
		// Same information level and single route argument as the pending-route helper above.
		logger.LogInformation(LogInvokingOnAuthenticationRequiredForPendingRouteCallbackTemplate, navigationRoute);
	}

	/// <summary>
	/// The only pending-navigation helper with no URI or route to log.
	/// </summary>
	public static void LogNoPendingNavigationToProcess(this ILogger logger)
	{
		logger.LogInformation(LogNoPendingNavigationToProcessTemplate);
	}

	/// <summary>
	/// Example: 12 rows parsed in 3.5 ms are logged as count 12 and durationMs 3.5.
	/// </summary>
	public static void LogParsedQueryResults(this ILogger logger, string queryName, int count, Type modelType, double durationMs)
	{
		// durationMs is passed as given, and nothing is rounded here. modelType is a Type object,
		// and its text form depends on the provider.
		logger.LogTrace(ParsedQueryResults, queryName, count, modelType, durationMs);
	}

	public static void LogModelCreated<TModel>(this ILogger logger, TModel model)
	{
		// TModel is unconstrained, so value types and null references can both be logged, at debug
		// level.
		logger.LogDebug(ModelCreatedTemplate, model);
	}
}

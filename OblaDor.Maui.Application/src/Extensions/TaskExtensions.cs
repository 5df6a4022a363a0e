using System;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Application.Extensions;

public static class TaskExtensions
{
	/// <summary>
	/// Wraps SafeFireAndForgetExtensions.SafeFireAndForget so that we log more info about the task object.
	/// </summary>
	///
	/// <typeparam name="TExpected">Just to double check what we were expecting.</typeparam>
	///
	/// <param name="task" />
	/// <param name="context">Placeholder for call trace outside of this method.</param>
	/// <param name="onException" />
	public static void SafeFireAndForgetWithTypeLogging<TExpected>(
		this Task task, string context,
		ILogger? logger, Action<Exception>? onException = null)
	{
		// Compares the runtime task type with TExpected before the task is handed off.
		var taskType = task.GetType();
		var expectedTaskType = typeof(TExpected);

		// Log so we can see tasks are getting into safeFireAndForget().
		logger?.LogSafeFireAndForgetType(task, expectedTaskType, context);
			
		// This is the most important thing: If the expected type is not something we can
		// be cast as then we SWALLOW that exception and goes unhandled forever.
		if (!expectedTaskType.IsAssignableFrom(taskType))
		{
			// On a mismatch the task is never passed to SafeFireAndForget, and the caller gets an
			// InvalidCastException synchronously.
			logger?.LogSafeFireAndForgetTypeMismatchError(task, expectedTaskType, context);
			throw new InvalidCastException($"SafeFireAndForget expected a type assignable to {expectedTaskType.FullName} " +
			                               $"but got {taskType.FullName}");
		}
			
		// false means the continuation does not resume on the captured context, so onException can
		// run on a thread pool thread.
		task.SafeFireAndForget(onException, false);
	}
}

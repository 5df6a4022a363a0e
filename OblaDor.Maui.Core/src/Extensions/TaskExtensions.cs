/*
 * Starts watching a Task<T> without the caller awaiting it. A thread-pool task awaits it and
 * passes the result to onResult, or passes any exception, including one thrown by onResult itself,
 * to onException. When no callbacks are given, failures are dropped.
 */
namespace OblaDor.Maui.Core.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Fires a task and forgets about it.
        /// </summary>
        public static void SafeFireAndForget<T>(this Task<T> task, Action<Exception>? onException = null, Action<T?>? onResult = null)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    // ConfigureAwait(false) means both callbacks run on a pool thread, not on the
                    // caller's context.
                    var result = await task.ConfigureAwait(false);
                    onResult?.Invoke(result);
                }
                catch (Exception ex)
                {
                    onException?.Invoke(ex);
                }
            });
        }
    }
}

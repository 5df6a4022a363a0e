// Stand-in for the AsyncAwaitBestPractices package (not served here): the one method the app calls,
// written from its caller in OblaDor.Maui.Application/src/Extensions/TaskExtensions.cs.
namespace AsyncAwaitBestPractices;

public static class SafeFireAndForgetExtensions
{
    /// <summary>
    /// Runs the task without awaiting it; a failure goes to onException instead of being lost.
    /// </summary>
    public static async void SafeFireAndForget(this Task task, Action<Exception>? onException = null, bool continueOnCapturedContext = false)
    {
        try
        {
            await task.ConfigureAwait(continueOnCapturedContext);
        }
        catch (Exception ex) when (onException is not null)
        {
            onException(ex);
        }
    }
}

namespace OblaDor.Maui.Exceptions;

/// <summary>
/// Exception for interrupting the OneShot replicator workflow.
/// </summary>
/// <remarks>
/// The intent of this exception is to be thrown when all 3 replicators have completed (which is the Dispose
/// event for the parent replicator). This is to stop any subsequent replicators from running later in the invocation stack.
/// https://stackoverflow.com/questions/3397215/can-i-use-exceptions-as-a-kind-of-goto-statement
/// </remarks>
public class OneShotGlobalReplicationCompletedException : ApplicationException
{
    /// <summary>
    /// Carries no message or data. Callers catch it by type to end the replication chain.
    /// </summary>
    public OneShotGlobalReplicationCompletedException() : base()
    {
    }
}

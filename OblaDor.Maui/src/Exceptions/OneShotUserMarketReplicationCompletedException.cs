using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Exceptions;

/// <summary>
/// Exception for interrupting the OneShot replicator workflow to proceed to the global scope replicators (Complete & Delta).
/// </summary>
/// <remarks>
/// The intent of this exception is to be thrown when all 3 userMarket replicators are done (which is the Dispose event for the parent repl).
/// This is to stop any subsequent replicators from running later in the invocation stack.
/// <see href="https://stackoverflow.com/questions/3397215/can-i-use-exceptions-as-a-kind-of-goto-statement" />
/// </remarks>
public class OneShotUserMarketReplicationCompletedException : OneShotGlobalReplicationCompletedException
{
    /// <summary>
    /// The user and market identify which userMarket replication finished, so the handler can go on
    /// to the global scope.
    /// </summary>
    public User User { get; }
    public int MarketId { get; }

    /// <summary>
    /// Because this type derives from the global completion exception, a catch block for that base
    /// type also catches this one. Order catch blocks from the most specific type first.
    /// </summary>
    public OneShotUserMarketReplicationCompletedException(User user, int marketId)
    {
        User = user;
        MarketId = marketId;
    }
}

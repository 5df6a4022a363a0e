/*
 * An exception type that carries a User and a market id, both set once by its constructor and
 * exposed read-only.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Exceptions;

public class OneShotReplicationCompletedException : System.Exception {
    public User User { get; }
    public int MarketId { get; }

    public OneShotReplicationCompletedException(User user, int marketId) {
        User = user;
        MarketId = marketId;
    }
}

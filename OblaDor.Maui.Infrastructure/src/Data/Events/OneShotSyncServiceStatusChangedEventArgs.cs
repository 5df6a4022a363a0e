/*
 * Carries a one-shot sync's SyncStatus to subscribers through a standard sender-plus-arguments
 * event delegate.
 */
using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Data.Events;

public class OneShotSyncServiceStatusChangedEventArgs : EventArgs
{
    /// <summary>
    /// Set only by the constructor; the private setter keeps handlers from replacing it.
    /// </summary>
    public SyncStatus Status { get; private set; }

    public OneShotSyncServiceStatusChangedEventArgs(SyncStatus status)
    {
        Status = status;
    }
}

public delegate void OneShotSyncServiceStatusChangedEventHandler(
    object sender,
    OneShotSyncServiceStatusChangedEventArgs e
);

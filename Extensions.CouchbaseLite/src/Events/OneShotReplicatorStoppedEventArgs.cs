using Extensions.CouchbaseLite.Configuration;

namespace Extensions.CouchbaseLite.Events
{
    /// <summary>
    /// Raised when a one-shot replicator stops; Cancelled tells whether the stop was requested.
    /// </summary>
    public class OneShotReplicatorStoppedEventArgs : EventArgs
    {
        public SyncChannelConfiguration? Configuration { get; private set; }
        public bool Cancelled { get; private set; }

        public OneShotReplicatorStoppedEventArgs(SyncChannelConfiguration? configuration, bool cancelled)
        {
            Configuration = configuration;
            Cancelled = cancelled;
        }
    }
}

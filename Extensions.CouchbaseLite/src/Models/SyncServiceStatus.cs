/*
 * Pairs a Couchbase Lite ReplicatorStatus with a cancellation flag in one value that other classes
 * can only read.
 */
using Couchbase.Lite.Sync;

namespace Extensions.CouchbaseLite.Models
{
    public class SyncServiceStatus
    {
        public ReplicatorStatus ReplicatorStatus { get; private set; }
        /// <summary>
        /// Stored as given, with no check against ReplicatorStatus.
        /// </summary>
        public bool IsCancelled { get; private set; }

        public SyncServiceStatus(ReplicatorStatus replicatorStatus, bool isCancelled) 
        {
            ReplicatorStatus = replicatorStatus;
            IsCancelled = isCancelled;
        }
    }
}

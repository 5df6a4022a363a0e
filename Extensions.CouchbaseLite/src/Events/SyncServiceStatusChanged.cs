/*
 * Wraps a SyncServiceStatus in EventArgs so that status-change events can pass it to handlers
 * through the delegate declared below.
 */
using System;
using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Events
{
    public class SyncServiceStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, which does not reject null.
        /// </summary>
        public SyncServiceStatus Status { get; private set; }

        public SyncServiceStatusChangedEventArgs(SyncServiceStatus status) 
        {
            Status = status;
        }
    }

    public delegate void SyncServiceStatusChangedEventHandler(object sender, SyncServiceStatusChangedEventArgs args);
}

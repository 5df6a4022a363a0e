/*
 * Replicator states from Stopped through Busy. Stopped is first, so it is the default value.
 */
namespace OblaDor.Maui.Application.Models;

public enum SyncReplicatorStatus
{
    Stopped,
    Offline,
    Connecting,
    Idle,
    Busy
}

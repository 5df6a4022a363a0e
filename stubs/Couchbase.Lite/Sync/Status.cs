// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
namespace Couchbase.Lite.Sync;

public enum ReplicatorActivityLevel
{
    Stopped,
    Offline,
    Connecting,
    Idle,
    Busy
}

public readonly struct ReplicatorProgress
{
    internal ReplicatorProgress(ulong completed, ulong total)
    {
        Completed = completed;
        Total = total;
    }

    public ulong Completed { get; }

    public ulong Total { get; }
}

public readonly struct ReplicatorStatus
{
    internal ReplicatorStatus(ReplicatorActivityLevel activity, ReplicatorProgress progress, Exception? error)
    {
        Activity = activity;
        Progress = progress;
        Error = error;
    }

    public ReplicatorActivityLevel Activity { get; }

    public ReplicatorProgress Progress { get; }

    public Exception? Error { get; }

    public override string ToString() =>
        $"{Activity} ({Progress.Completed}/{Progress.Total}){(Error is null ? "" : " error: " + Error.Message)}";
}

public sealed class ReplicatorStatusChangedEventArgs : EventArgs
{
    internal ReplicatorStatusChangedEventArgs(ReplicatorStatus status) => Status = status;

    public ReplicatorStatus Status { get; }
}

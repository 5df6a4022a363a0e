// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using Couchbase.Lite.Logging;

namespace Couchbase.Lite.Sync;

/// <summary>
/// Replicates the configured collections with a Sync Gateway over HTTP. Start() returns at once and the work
/// runs on a background task: Connecting → Busy → Stopped (one-shot) or Idle, polling every Heartbeat
/// (continuous). Status events reach each listener in its own task, never inline. Stop() sets Status to
/// Stopped and then always raises a Stopped event.
/// </summary>
public sealed class Replicator : IDisposable
{
    private readonly object _sync = new();
    private readonly ListenerSet<ReplicatorStatusChangedEventArgs> _listeners = new();
    private ReplicatorStatus _status = new(ReplicatorActivityLevel.Stopped, default, null);
    private CancellationTokenSource? _cancellation;
    private int _run;
    private ulong _completed;
    private ulong _total;
    private bool _disposed;

    public Replicator(ReplicatorConfiguration config)
    {
        ArgumentNullException.ThrowIfNull(config);
        Config = config;
    }

    public ReplicatorConfiguration Config { get; }

    public ReplicatorStatus Status
    {
        get { lock (_sync) return _status; }
    }

    public ListenerToken AddChangeListener(EventHandler<ReplicatorStatusChangedEventArgs> handler) =>
        _listeners.Add(handler, null, out _);

    public void RemoveChangeListener(ListenerToken token) => token.Remove();

    public void Start()
    {
        lock (_sync)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (_cancellation is not null)
            {
                return;
            }
            _cancellation = new CancellationTokenSource();
            var run = ++_run;
            var token = _cancellation.Token;
            _completed = _total = 0;
            SetStatus(run, ReplicatorActivityLevel.Connecting, null);
            Task.Run(() => RunAsync(run, token));
        }
    }

    public void Stop()
    {
        lock (_sync)
        {
            // A replicator that is not running is already Stopped and announces nothing.
            if (_cancellation is null)
            {
                return;
            }
            _cancellation.Cancel();
            _cancellation = null;
            var run = ++_run;
            // Stop sets Stopped and announces it before returning here, while in Couchbase Lite
            // Stop returns at once and the Stopped status arrives later, after the replicator has
            // actually shut down.
            SetStatus(run, ReplicatorActivityLevel.Stopped, null);
        }
    }

    public void Dispose()
    {
        lock (_sync)
        {
            if (_disposed)
            {
                return;
            }
            if (_cancellation is not null)
            {
                Stop();
            }
            _disposed = true;
        }
        _listeners.Clear();
    }

    public override string ToString() => $"Replicator[{Config}]";

    /// <summary>Sets and announces the status, unless the run has been superseded by Stop() or a new Start().</summary>
    private bool SetStatus(int run, ReplicatorActivityLevel activity, Exception? error)
    {
        lock (_sync)
        {
            if (run != _run)
            {
                return false;
            }
            _status = new ReplicatorStatus(activity, new ReplicatorProgress(_completed, _total), error);
            if (activity == ReplicatorActivityLevel.Stopped)
            {
                _cancellation = null;
            }
            Log.Write(error is null ? LogLevel.Info : LogLevel.Warning, LogDomain.Replicator, $"{this}: {_status}");
            _listeners.Raise(this, new ReplicatorStatusChangedEventArgs(_status));
            return true;
        }
    }

    private void AddProgress(int run, ulong total, ulong completed)
    {
        lock (_sync)
        {
            if (run != _run || total + completed == 0)
            {
                return;
            }
            _total += total;
            _completed += completed;
            SetStatus(run, ReplicatorActivityLevel.Busy, null);
        }
    }

    /// <summary>
    /// Couchbase Lite keeps a WebSocket connection to Sync Gateway and receives changes as they
    /// happen, while this stub makes separate REST requests and, when continuous, repeats a whole
    /// push-and-pull pass after each wait.
    /// </summary>
    private async Task RunAsync(int run, CancellationToken cancellationToken)
    {
        using var client = new RestClient(Config);
        var attempts = 0;
        var maxAttempts = Config.MaxAttempts > 0 ? Config.MaxAttempts : Config.Continuous ? int.MaxValue : 10;
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                if (attempts > 0)
                {
                    SetStatus(run, ReplicatorActivityLevel.Connecting, null);
                }
                await client.ProbeAsync(cancellationToken);
                SetStatus(run, ReplicatorActivityLevel.Busy, null);
                await SyncPassAsync(client, run, cancellationToken);
                attempts = 0;
                if (!Config.Continuous)
                {
                    SetStatus(run, ReplicatorActivityLevel.Stopped, null);
                    return;
                }
                SetStatus(run, ReplicatorActivityLevel.Idle, null);
                while (true)
                {
                    // Heartbeat in Couchbase Lite is the keep-alive interval of its WebSocket
                    // connection, with a 300-second default, while here it is the pause between
                    // polling passes, 2 seconds when unset.
                    await Task.Delay(Config.Heartbeat ?? TimeSpan.FromSeconds(2), cancellationToken);
                    if (await SyncPassAsync(client, run, cancellationToken) > 0)
                    {
                        SetStatus(run, ReplicatorActivityLevel.Idle, null);
                    }
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            catch (Exception e)
            {
                attempts++;
                if (!RestClient.IsTransient(e) || attempts >= maxAttempts)
                {
                    SetStatus(run, ReplicatorActivityLevel.Stopped, e);
                    return;
                }
                SetStatus(run, ReplicatorActivityLevel.Offline, e);
                var maxWait = Config.MaxAttemptsWaitTime ?? TimeSpan.FromSeconds(300);
                var wait = TimeSpan.FromSeconds(Math.Min(Math.Pow(2, attempts - 1), maxWait.TotalSeconds));
                try
                {
                    await Task.Delay(wait, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
    }

    /// <summary>Pushes then pulls every collection; returns the number of documents moved.</summary>
    private async Task<int> SyncPassAsync(RestClient client, int run, CancellationToken cancellationToken)
    {
        var moved = 0;
        var push = Config.ReplicatorType is ReplicatorType.Push or ReplicatorType.PushAndPull;
        var pull = Config.ReplicatorType is ReplicatorType.Pull or ReplicatorType.PushAndPull;
        foreach (var collection in Config.Collections)
        {
            var database = collection.Database;
            var keyspace = client.Keyspace(collection);
            var pushKey = $"{client.BaseUrl}|{keyspace}|push";
            if (push)
            {
                var pushed = database.GetCheckpoint(pushKey);
                var pending = collection.PendingPush(pushed, out var upTo);
                AddProgress(run, (ulong)pending.Count, 0);
                foreach (var record in pending)
                {
                    var remoteRev = await client.PutAsync(collection, record.Id, record.Body, cancellationToken);
                    collection.MarkPushed(record, remoteRev);
                }
                AddProgress(run, 0, (ulong)pending.Count);
                if (upTo > pushed)
                {
                    database.SetCheckpoint(pushKey, upTo);
                }
                moved += pending.Count;
            }
            if (pull)
            {
                var channels = Config.GetCollectionConfig(collection)?.Channels;
                var pullKey = $"{client.BaseUrl}|{keyspace}|{string.Join(",", channels?.Order() ?? Enumerable.Empty<string>())}";
                var since = database.GetCheckpoint(pullKey);
                var (changes, lastSeq) = await client.GetChangesAsync(collection, since, channels, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                AddProgress(run, (ulong)changes.Count, 0);
                collection.ApplyRemote(changes, database.GetCheckpoint(pushKey));
                AddProgress(run, 0, (ulong)changes.Count);
                if (lastSeq != since)
                {
                    database.SetCheckpoint(pullKey, lastSeq);
                }
                moved += changes.Count;
            }
        }
        return moved;
    }
}

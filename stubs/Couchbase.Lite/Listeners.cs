// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using Couchbase.Lite.Logging;

namespace Couchbase.Lite;

/// <summary>Handle of a registered listener; Remove() unregisters it. A default token does nothing.</summary>
public readonly struct ListenerToken
{
    private readonly Action? _remove;

    internal ListenerToken(Action remove) => _remove = remove;

    public void Remove() => _remove?.Invoke();
}

/// <summary>
/// Listeners of one event source. Every listener has its own chain of tasks on its scheduler (the thread
/// pool when none is given): events reach it in order, never inline in the raising call, and a slow or
/// blocked listener never holds up another.
/// </summary>
internal sealed class ListenerSet<TArgs>
{
    private sealed class Entry(EventHandler<TArgs> handler, TaskScheduler scheduler)
    {
        public readonly EventHandler<TArgs> Handler = handler;
        public readonly TaskScheduler Scheduler = scheduler;
        public Task Tail = Task.CompletedTask;
    }

    private readonly Dictionary<long, Entry> _entries = [];
    private long _nextId;

    public event Action? Emptied;

    public int Count
    {
        get { lock (_entries) return _entries.Count; }
    }

    public ListenerToken Add(EventHandler<TArgs> handler, TaskScheduler? scheduler, out long id)
    {
        ArgumentNullException.ThrowIfNull(handler);
        lock (_entries)
        {
            id = ++_nextId;
            _entries[id] = new Entry(handler, scheduler ?? TaskScheduler.Default);
        }
        var captured = id;
        return new ListenerToken(() => Remove(captured));
    }

    public void Remove(long id)
    {
        bool emptied;
        lock (_entries)
        {
            emptied = _entries.Remove(id) && _entries.Count == 0;
        }
        if (emptied)
        {
            Emptied?.Invoke();
        }
    }

    public void Clear()
    {
        lock (_entries) _entries.Clear();
    }

    /// <summary>Queues the event for every listener registered now.</summary>
    public void Raise(object sender, TArgs args)
    {
        Entry[] entries;
        lock (_entries) entries = [.. _entries.Values];
        foreach (var entry in entries)
        {
            Enqueue(entry, sender, args);
        }
    }

    /// <summary>Queues the event for one listener, if it is still registered.</summary>
    public void RaiseTo(long id, object sender, TArgs args)
    {
        Entry? entry;
        lock (_entries) _entries.TryGetValue(id, out entry);
        if (entry is not null)
        {
            Enqueue(entry, sender, args);
        }
    }

    private static void Enqueue(Entry entry, object sender, TArgs args)
    {
        lock (entry)
        {
            entry.Tail = entry.Tail.ContinueWith(_ =>
            {
                try
                {
                    entry.Handler(sender, args);
                }
                catch (Exception e)
                {
                    Log.Write(LogLevel.Warning, LogDomain.Database, $"A {typeof(TArgs).Name} listener threw: {e}");
                }
            }, CancellationToken.None, TaskContinuationOptions.None, entry.Scheduler);
        }
    }
}

// Stand-in for the phone's platform part of MAUI (not available on plain net10.0): the UI thread.
// On Android the UI thread is the main Looper; here it is one dedicated thread draining a queue.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace MauiPlatform;

/// <summary>One loop thread with a work queue: MAUI's main (UI) thread.</summary>
public sealed class LoopDispatcher : IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;

    /// <summary>Raised (on the loop thread) when a queued action throws (also in Recorded.LoopExceptions); the loop keeps running.</summary>
    public event Action<Exception>? UnhandledException;

    public LoopDispatcher(string name = "MauiPlatform UI loop")
    {
        _thread = new Thread(Run) { IsBackground = true, Name = name };
        _thread.Start();
    }

    public Thread Thread => _thread;

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        if (_queue.IsAddingCompleted) return false;
        try { _queue.Add(action); return true; }
        catch (InvalidOperationException) { return false; }
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        if (_queue.IsAddingCompleted) return false;
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action), TaskScheduler.Default);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    /// <summary>The same dispatcher from every thread, as if every object had been made on the UI thread.</summary>
    IDispatcher? IDispatcherProvider.GetForCurrentThread() => this;

    /// <summary>Runs <paramref name="work"/> on the loop thread and completes when its task completes.</summary>
    public Task InvokeAsync(Func<Task> work) => InvokeAsync(async () => { await work(); return true; });

    public Task<T> InvokeAsync<T>(Func<Task<T>> work)
    {
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        async void Run()
        {
            try { tcs.TrySetResult(await work()); }
            catch (Exception ex) { tcs.TrySetException(ex); }
        }
        if (!IsDispatchRequired) Run();
        else if (!Dispatch(Run)) tcs.TrySetException(new InvalidOperationException("The UI loop has stopped."));
        return tcs.Task;
    }

    public Task<T> Invoke<T>(Func<T> work) => InvokeAsync(() => Task.FromResult(work()));

    /// <summary>Waits until everything queued so far (and what it queued in turn, up to <paramref name="rounds"/>) has run.</summary>
    public async Task DrainAsync(int rounds = 3)
    {
        for (var i = 0; i < rounds; i++)
            await InvokeAsync(() => Task.CompletedTask);
    }

    /// <summary>Stops taking work; queued work still runs.</summary>
    public void Stop() => _queue.CompleteAdding();

    private static readonly System.Reflection.MethodInfo? RaiseUnhandled =
        typeof(AppContext).GetMethod("OnUnhandledException", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

    private void Run()
    {
        SynchronizationContext.SetSynchronizationContext(new LoopSynchronizationContext(this));
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception ex)
            {
                // On a phone this ends the app, and the runtime first hands the exception to the process's
                // unhandled-exception subscribers (crash reporters); here the loop goes on.
                RaiseUnhandled?.Invoke(null, [ex]);
                Recorded.Add(Recorded.LoopExceptions, ex);
                if (UnhandledException is null) Console.Error.WriteLine($"[MauiPlatform] unhandled on UI loop: {ex}");
                else UnhandledException(ex);
            }
        }
    }

    private sealed class LoopSynchronizationContext(LoopDispatcher loop) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => loop.Dispatch(() => d(state));

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (!loop.IsDispatchRequired) d(state);
            else loop.Invoke(() => { d(state); return true; }).GetAwaiter().GetResult();
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    private sealed class LoopTimer(LoopDispatcher loop) : IDispatcherTimer
    {
        private Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer is not null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            var period = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            _timer = new Timer(_ => loop.Dispatch(OnTick), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void OnTick()
        {
            if (_timer is null) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

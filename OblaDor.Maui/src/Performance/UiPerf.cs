/*
 * Times how long a marked visual element takes to reach a readiness point and reports the
 * duration, with layout and device details, to an IUiPerformanceTracker resolved from the app's
 * services. Setting a non-blank Mark runs OnMarkChanged, which may first switch a CollectionView
 * to ItemsReady, then attaches one of three measurers. Loaded waits for the Loaded event; Stable
 * polls every 100 ms until size, measure and visibility have stayed quiet for the settle window;
 * ItemsReady polls every 120 ms until enough items exist, layout has settled and any cooldown has
 * passed. Mode and the measurers' tuning values are read when Mark is set, so they need to be
 * assigned before it. Loaded and Stable share one static per-mark sample counter across all
 * elements.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using OblaDor.Maui.Application.Performance;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;

namespace OblaDor.Maui.Performance;

/// <summary>
/// Readiness points: Loaded ends at the Loaded event, Stable ends when layout has been quiet for
/// the settle window, and ItemsReady also requires an item count and can time again when the
/// collection changes.
/// </summary>
public enum UiPerfMode
{
    Loaded,
    Stable,
    ItemsReady
}

public static class UiPerf
{
    /// <summary>
    /// Each change to a non-blank value attaches a new measurement to the element.
    /// </summary>
    public static readonly BindableProperty MarkProperty =
        BindableProperty.CreateAttached(
            "Mark",
            typeof(string),
            typeof(UiPerf),
            null,
            propertyChanged: OnMarkChanged);

    /// <summary>
    /// Defaults to Stable, which AutoMode promotes to ItemsReady on a CollectionView.
    /// </summary>
    public static readonly BindableProperty ModeProperty =
        BindableProperty.CreateAttached(
            "Mode",
            typeof(UiPerfMode),
            typeof(UiPerf),
            UiPerfMode.Stable);

    /// <summary>
    /// Floored to 100 ms in Stable mode and to 150 ms in ItemsReady mode.
    /// </summary>
    public static readonly BindableProperty StabilizationWindowMsProperty =
        BindableProperty.CreateAttached(
            "StabilizationWindowMs",
            typeof(int),
            typeof(UiPerf),
            defaultValue: 400);

    /// <summary>
    /// Used only by ItemsReady; values below 1 are treated as 1.
    /// </summary>
    public static readonly BindableProperty ItemCountThresholdProperty =
        BindableProperty.CreateAttached(
            "ItemCountThreshold",
            typeof(int),
            typeof(UiPerf),
            defaultValue: 1);

    /// <summary>
    /// For Loaded and Stable this caps measurements per mark text across every element, and 0 or
    /// less disables them; with the default of 1, a second element carrying the same mark is not
    /// measured. ItemsReady counts per element instead and raises values below 1 to 1.
    /// </summary>
    public static readonly BindableProperty SampleLimitProperty =
        BindableProperty.CreateAttached(
            "SampleLimit",
            typeof(int),
            typeof(UiPerf),
            defaultValue: 1);

    /// <summary>
    /// Used only by ItemsReady: when true, a collection change or a new ItemsSource starts another
    /// timing cycle if none is running.
    /// </summary>
    public static readonly BindableProperty RepeatOnItemsChangeProperty =
        BindableProperty.CreateAttached(
            "RepeatOnItemsChange",
            typeof(bool),
            typeof(UiPerf),
            defaultValue: true);

    /// <summary>
    /// Minimum gap between two ItemsReady logs for one element; negative values become 0.
    /// </summary>
    public static readonly BindableProperty CooldownMsProperty =
        BindableProperty.CreateAttached(
            "CooldownMs",
            typeof(int),
            typeof(UiPerf),
            defaultValue: 1500);

    public static string GetMark(BindableObject bindable) => (string)bindable.GetValue(MarkProperty);
    public static void SetMark(BindableObject bindable, string value) => bindable.SetValue(MarkProperty, value);

    public static UiPerfMode GetMode(BindableObject bindable) => (UiPerfMode)bindable.GetValue(ModeProperty);
    public static void SetMode(BindableObject bindable, UiPerfMode value) => bindable.SetValue(ModeProperty, value);

    public static int GetStabilizationWindowMs(BindableObject bindable) => (int)bindable.GetValue(StabilizationWindowMsProperty);
    public static void SetStabilizationWindowMs(BindableObject bindable, int value) => bindable.SetValue(StabilizationWindowMsProperty, value);

    public static int GetItemCountThreshold(BindableObject bindable) => (int)bindable.GetValue(ItemCountThresholdProperty);
    public static void SetItemCountThreshold(BindableObject bindable, int value) => bindable.SetValue(ItemCountThresholdProperty, value);

    public static int GetSampleLimit(BindableObject bindable) => (int)bindable.GetValue(SampleLimitProperty);
    public static void SetSampleLimit(BindableObject bindable, int value) => bindable.SetValue(SampleLimitProperty, value);

    public static bool GetRepeatOnItemsChange(BindableObject bindable) => (bool)bindable.GetValue(RepeatOnItemsChangeProperty);
    public static void SetRepeatOnItemsChange(BindableObject bindable, bool value) => bindable.SetValue(RepeatOnItemsChangeProperty, value);

    public static int GetCooldownMs(BindableObject bindable) => (int)bindable.GetValue(CooldownMsProperty);
    public static void SetCooldownMs(BindableObject bindable, int value) => bindable.SetValue(CooldownMsProperty, value);

    /// <summary>
    /// Turning this on fills in a missing Mark, which in turn starts a measurement.
    /// </summary>
    public static readonly BindableProperty AutoMarkProperty =
        BindableProperty.CreateAttached(
            "AutoMark",
            typeof(bool),
            typeof(UiPerf),
            false,
            propertyChanged: OnAutoMarkChanged);

    /// <summary>
    /// When true, a CollectionView left at Stable is switched to ItemsReady.
    /// </summary>
    public static readonly BindableProperty AutoModeProperty =
        BindableProperty.CreateAttached(
            "AutoMode",
            typeof(bool),
            typeof(UiPerf),
            true);

    public static bool GetAutoMark(BindableObject bindable) => (bool)bindable.GetValue(AutoMarkProperty);
    public static void SetAutoMark(BindableObject bindable, bool value) => bindable.SetValue(AutoMarkProperty, value);
    public static bool GetAutoMode(BindableObject bindable) => (bool)bindable.GetValue(AutoModeProperty);
    public static void SetAutoMode(BindableObject bindable, bool value) => bindable.SetValue(AutoModeProperty, value);

    private static void OnAutoMarkChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not VisualElement ve)
        {
            return;
        }

        // Turning the flag off does nothing, and an existing Mark is never overwritten.
        if ((newValue is bool on && on) && string.IsNullOrWhiteSpace(GetMark(ve)))
        {
            // Default mark: AutomationId if present, otherwise the type name
            string kind = !string.IsNullOrWhiteSpace(ve.AutomationId) ? ve.AutomationId : ve.GetType().Name;
            // Setting Mark here runs OnMarkChanged immediately, so the mode in effect at this
            // moment is the one used.
            SetMark(ve, kind);
        }
    }

    // Called from OnMarkChanged (non-empty mark path)
    private static void EnsureAutoMode(VisualElement ve)
    {
        if (!GetAutoMode(ve))
        {
            return;
        }

        // A Stable set explicitly looks the same as the default and is promoted too; only Loaded
        // is left alone. Set AutoMode to false to keep Stable.
        if (ve is CollectionView && GetMode(ve) == UiPerfMode.Stable)
        {
            SetMode(ve, UiPerfMode.ItemsReady);
        }
    }

    private static void OnMarkChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not VisualElement ve)
        {
            return;
        }

        // Null or blank marks, including clearing the mark, attach nothing and leave earlier
        // measurements running.
        if (newValue is string mark && !string.IsNullOrWhiteSpace(mark))
        {
            // AutoMode: choose best defaults by control type
            EnsureAutoMode(ve);

            switch (GetMode(ve))
            {
                case UiPerfMode.Loaded:
                    AttachLoaded(ve, mark);
                    break;

                // ItemsReady on anything but a CollectionView falls back to Stable timing.
                case UiPerfMode.ItemsReady:
                    if (ve is CollectionView cvReady)
                    {
                        AttachItemsReady(cvReady, mark);
                    }
                    else
                    {
                        AttachStable(ve, mark);
                    }
                    break;

                case UiPerfMode.Stable:
                default:
                    AttachStable(ve, mark);
                    break;
            }
        }
    }

    /// <summary>
    /// Keyed by mark text and shared by every element for the life of the process; counts only
    /// increase.
    /// </summary>
    private static readonly ConcurrentDictionary<string, int> MarkCounts = new();

    private static bool AcquireSampleSlot(string mark, VisualElement element)
    {
        int limit = GetSampleLimit(element);
        if (limit <= 0)
        {
            // 0 or negative disables sampling entirely.
            return false;
        }

        // Every call increments, even after the limit is passed. With limit 1, the first call sees
        // 1 and is allowed, and the second sees 2 and is refused.
        int current = MarkCounts.AddOrUpdate(mark, 1, (_, old) => old + 1);
        return current <= limit;
    }

    private static void AttachLoaded(VisualElement ve, string mark)
    {
        if (!AcquireSampleSlot(mark, ve))
        {
            return;
        }

        // Timing starts when Mark is set, not when the element is created.
        var sw = System.Diagnostics.Stopwatch.StartNew();
        EventHandler? handler = null;
        handler = (_, _) =>
        {
            // The handler removes itself, so only the first Loaded is reported.
            ve.Loaded -= handler!;
            sw.Stop();
            TryLog(ve, mark, sw.Elapsed.TotalMilliseconds);
        };
        ve.Loaded += handler;
    }

    private static void AttachStable(VisualElement ve, string mark)
    {
        if (!AcquireSampleSlot(mark, ve))
        {
            return;
        }

        var sw = System.Diagnostics.Stopwatch.StartNew();
        // A window of 50 becomes 100 ms.
        int settleMs = Math.Max(100, GetStabilizationWindowMs(ve));
        var lastChange = DateTime.UtcNow;

        // Any layout/size/visual change bumps the settle timer
        void Bump(object? _ = null, EventArgs? __ = null) => lastChange = DateTime.UtcNow;

        // Bootstrap
        EventHandler? loaded = null;
        loaded = (_, _) =>
        {
            ve.Loaded -= loaded!;
            Bump();
        };
        ve.Loaded += loaded;
        // The local function Bump serves directly as an event handler, so the same delegate can be
        // removed after logging.
        ve.SizeChanged += Bump!;
        ve.MeasureInvalidated += Bump!;
        // Becoming visible or hidden restarts the settle wait.
        ve.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(VisualElement.IsVisible))
            {
                Bump();
            }
        };

        // Polling pauses while the element is unloaded and resumes when it is loaded again.
        bool paused = false, polling = true, done = false;
        Func<bool>? tick = null;
        ve.Unloaded += (_, _) => paused = true;
        // A timer is restarted only if the previous one stopped while paused and nothing has been
        // logged, which keeps two timers from polling at once.
        ve.Loaded += (_, _) =>
        {
            paused = false;
            if (!polling && !done)
            {
                polling = true;
                ve.Dispatcher.StartTimer(TimeSpan.FromMilliseconds(100), tick!);
            }
        };

        tick = () =>
        {
            // Returning false ends the dispatcher timer; clearing polling lets the next Loaded
            // start a new one.
            if (paused)
            {
                polling = false;
                return false;
            }

            // Reject while invisible/zero-size: reset the settle timer and keep waiting
            if (!ve.IsVisible || ve.Width <= 0 || ve.Height <= 0)
            {
                lastChange = DateTime.UtcNow;
                return true;
            }

            // With settleMs 400 and the last change at 1000 ms, a tick at 1450 ms sees 450 ≥ 400
            // and logs, so the reported time always includes at least the settle window.
            if ((DateTime.UtcNow - lastChange).TotalMilliseconds >= settleMs)
            {
                sw.Stop();
                TryLog(ve, mark, sw.Elapsed.TotalMilliseconds);

                done = true;
                // Unsubscribe to stop further updates
                ve.SizeChanged -= Bump;
                ve.MeasureInvalidated -= Bump;
                return false;
            }
            return true;
        };
        // The first check runs 100 ms after the mark is attached.
        ve.Dispatcher.StartTimer(TimeSpan.FromMilliseconds(100), tick);
    }

    // Adds an ItemsReady mode
    private static void AttachItemsReady(CollectionView cv, string mark)
    {
        // These values are captured once here; later property changes do not affect this element's
        // cycles.
        int settleMs = Math.Max(150, GetStabilizationWindowMs(cv));
        int need = Math.Max(1, GetItemCountThreshold(cv));
        int cooldown = Math.Max(0, GetCooldownMs(cv));
        bool repeat = GetRepeatOnItemsChange(cv);
        // This per-element count is separate from MarkCounts, which ItemsReady never uses.
        int sampleLimit = Math.Max(1, GetSampleLimit(cv));

        var sw = new System.Diagnostics.Stopwatch();
        var lastChange = DateTime.UtcNow;
        // MinValue lets the first log pass any cooldown.
        DateTime lastLogged = DateTime.MinValue;
        int samples = 0;

        // inCycle keeps a second timer from starting while one cycle is still polling.
        bool inCycle = false;
        bool unloaded = false;
        // The collection currently subscribed to, so that a replaced ItemsSource or an unload can
        // remove the handler from the right object.
        INotifyCollectionChanged? currentIncc = null;

        void Detach()
        {
            if (currentIncc != null)
            {
                currentIncc.CollectionChanged -= OnItemsChanged!;
                currentIncc = null;
            }
        }

        void AttachSource()
        {
            Detach();
            // Sources that do not raise CollectionChanged trigger repeats only through ItemsSource
            // replacement or Loaded.
            if (!unloaded && cv.ItemsSource is INotifyCollectionChanged incc)
            {
                currentIncc = incc;
                currentIncc.CollectionChanged += OnItemsChanged!;
            }
        }

        void Bump(object? _ = null, EventArgs? __ = null) => lastChange = DateTime.UtcNow;

        // A change during a running cycle only pushes settling back; it does not restart the
        // stopwatch.
        void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            Bump();

            if (repeat && !inCycle)
            {
                StartTiming();
            }
        }

        // Optional: mild settling on size/layout events
        cv.Loaded += (_, _) => { unloaded = false; AttachSource(); Bump(); if (!inCycle) StartTiming(); };
        // A running timer sees unloaded on its next tick and ends the cycle without logging. The
        // Loaded handler above starts a cycle even when RepeatOnItemsChange is false, subject to
        // the sample limit.
        cv.Unloaded += (_, _) => { unloaded = true; Detach(); };
        cv.SizeChanged += Bump!;
        cv.MeasureInvalidated += Bump!;
        // A new ItemsSource moves the subscription to the new collection.
        cv.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(CollectionView.ItemsSource))
            {
                Bump();
                AttachSource();
                if (repeat && !inCycle)
                {
                    StartTiming();
                }
            } 
            else if (args.PropertyName == nameof(CollectionView.IsVisible))
            {
                Bump();
            }
        };

        // Loaded calls AttachSource again; because it detaches first, the handler is never
        // subscribed twice.
        AttachSource();

        // All four gates must pass on the same tick: visible with a real size, enough items, quiet
        // layout, and cooldown elapsed.
        bool ViewIsReady()
        {
            if (!cv.IsVisible || cv.Width <= 0 || cv.Height <= 0)
            {
                return false;
            }

            if (!HasAtLeastN(cv.ItemsSource, need))
            {
                return false;
            }

            if ((DateTime.UtcNow - lastChange).TotalMilliseconds < settleMs)
            {
                return false;
            }

            // With a 1500 ms cooldown and the last log at 10.0 s, a view ready at 11.0 s keeps
            // polling until 11.5 s.
            if ((DateTime.UtcNow - lastLogged).TotalMilliseconds < cooldown)
            {
                return false;
            }

            return true;
        }

        void StartTiming()
        {
            // Sample limit reached, or the view is unloaded
            if (samples >= sampleLimit || unloaded)
            {
                return;
            }

            inCycle = true;
            // The reported time runs from the start of the cycle and includes the settle window
            // and any cooldown wait.
            sw.Restart();
            Bump();

            // Returning true keeps polling every 120 ms; returning false ends the cycle.
            cv.Dispatcher.StartTimer(TimeSpan.FromMilliseconds(120), () =>
            {
                if (unloaded)
                {
                    inCycle = false;
                    return false;
                }

                if (!ViewIsReady())
                {
                    return true;
                }

                sw.Stop();

                // A count is reported only for ICollection sources; lazily enumerated sources log
                // without one.
                int? countInfo = null;
                if (cv.ItemsSource is ICollection collection)
                {
                    countInfo = collection.Count;
                }

                TryLog(cv, mark, sw.Elapsed.TotalMilliseconds, countInfo);

                lastLogged = DateTime.UtcNow;
                // The sample is counted even when TryLog could not find a tracker.
                samples++;
                inCycle = false;
                return false;
            });
        }

        // Let the first render settle
        StartTiming();
    }

    // Checks that the source holds at least n items, scanning at most 32 items of a plain enumerable
    private static bool HasAtLeastN(object? src, int n)
    {
        if (src == null)
        {
            return false;
        }

        // Callers pass n ≥ 1, so this path only checks for a first item, without counting a whole
        // collection.
        if (n <= 1)
        {
            if (src is ICollection c1)
            {
                return c1.Count > 0;
            }

            if (src is IEnumerable en1)
            {
                var e1 = en1.GetEnumerator();
                try
                {
                    return e1.MoveNext();
                }
                finally
                {
                    (e1 as IDisposable)?.Dispose();
                }
            }
            return false;
        }

        if (src is ICollection c2)
        {
            return c2.Count >= n;
        }

        if (src is IEnumerable en2)
        {
            int count = 0;
            var it = en2.GetEnumerator();
            try
            {
                // The scan stops at min(n, 32) items, so a plain enumerable never satisfies an n
                // above 32: for n = 50, count tops out at 32 and the result is false.
                for (int scanned = 0, limit = Math.Min(n, 32); scanned < limit && it.MoveNext(); scanned++)
                {
                    count++;
                }
            }
            finally
            {
                (it as IDisposable)?.Dispose();
            }
            return count >= n;
        }

        return false;
    }

    /// <summary>
    /// Does nothing when no app handler, service provider or tracker is available, and swallows
    /// every exception so that timing never throws into UI code. For Loaded and Stable the sample
    /// slot is used up even then.
    /// </summary>
    private static void TryLog(VisualElement ve, string mark, double elapsedMs, int? count = null)
    {
        try
        {
            IServiceProvider? services = Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services;
            if (services is null)
            {
                return;
            }

            if (services.GetService(typeof(IUiPerformanceTracker)) is not IUiPerformanceTracker tracker)
            {
                return;
            }

            // The component is the element's runtime type name, and the mark is the user-facing
            // label.
            string component = ve.GetType().Name;
            var extras = new Dictionary<string, object>
            {
                ["Mode"] = GetMode(ve).ToString(),
                ["StabilizationWindowMs"] = GetStabilizationWindowMs(ve),
                ["Width"] = ve.Width,
                ["Height"] = ve.Height,
                ["Platform"] = DeviceInfo.Platform.ToString(),
                ["OSVersion"] = DeviceInfo.VersionString,
                ["DeviceType"] = DeviceInfo.DeviceType.ToString()
            };

            if (count.HasValue)
            {
                extras["Count"] = count.Value;
            }
                
            // Mode and StabilizationWindowMs above are read at log time, so they show current
            // values rather than the values the measurement used.
            if (ve is CollectionView cv)
            {
                extras["ItemThreshold"] = GetItemCountThreshold(cv);
                extras["ItemsLayout"] = cv.ItemsLayout?.GetType().Name ?? "Unknown";
                extras["ItemSizingStrategy"] = cv.ItemSizingStrategy.ToString();
            }

            Page? page = FindPage(ve);
            if (page is not null)
            {
                extras["Page"] = page.GetType().Name;
                string? vmType = page.BindingContext?.GetType().Name;
                if (!string.IsNullOrWhiteSpace(vmType))
                {
                    extras["ViewModel"] = vmType;
                }
            }

            tracker.TrackComponentRender(component, mark, TimeSpan.FromMilliseconds(elapsedMs), extras);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Walks up the Parent chain and returns the nearest Page, or null when the element is not
    /// inside a page.
    /// </summary>
    private static Page? FindPage(Element e)
    {
        Element? cur = e;
        while (cur is not null)
        {
            if (cur is Page p) return p;
            cur = cur.Parent;
        }
        return null;
    }
}

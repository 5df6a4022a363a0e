/*
 * Records UI timings to an ILogger and, for page and component renders, as short breadcrumbs on
 * IExternalLogging. StartPageRender and Begin return disposable scopes that start a Stopwatch when
 * created and log when disposed, so the measured span is whatever the caller wraps in a using
 * block. Disposing either scope a second time does nothing. Begin also opens an Activity on a
 * shared ActivitySource, and TrackPhase attaches its data as an event to whatever Activity is
 * current, such as one opened by Begin. The component and phase methods take a duration the caller
 * already measured.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using OblaDor.Maui.Application.Logging;

namespace OblaDor.Maui.Application.Performance
{
    /// <summary>
    /// Performans izleyici hizmeti implementasyonu.
    /// </summary>
    public class UiPerformanceTracker : IUiPerformanceTracker
    {
        /// <summary>
        /// One shared source for the whole process; listeners subscribe to it by the name
        /// "OblaDor.UI".
        /// </summary>
        private static readonly ActivitySource ActivitySource = new("OblaDor.UI");
        private readonly ILogger<UiPerformanceTracker> _logger;
        private readonly IExternalLogging _externalLogging;

        /// <summary>
        /// Yapıcı.
        /// </summary>
        public UiPerformanceTracker(ILogger<UiPerformanceTracker> logger, IExternalLogging externalLogging)
        {
            _logger = logger;
            _externalLogging = externalLogging;
        }

        /// <inheritdoc />
        public IDisposable StartPageRender(string pageName, bool firstShow)
        {
            // Timing starts in the scope's constructor, not at first use.
            return new PageRenderScope(_logger, _externalLogging, pageName, firstShow);
        }

        /// <inheritdoc />
        public void LogComponentRender(string componentType, string markName, double elapsedMs)
        {
            // Only the log argument replaces a null markName; the breadcrumb relies on Short,
            // which already maps null or blank to an empty string.
            _logger.LogInformation("ui.component_render type:{ComponentType} name:{Mark} ms:{ElapsedMs}", componentType, markName ?? string.Empty, elapsedMs);
            // F0 rounds to whole milliseconds, so 12.6 ms appears as "13ms".
            var summary = $"ui.component_render {Short(componentType)} {Short(markName)} {elapsedMs:F0}ms";
            _externalLogging.RecordBreadcrumb(summary);
        }

        /// <inheritdoc />
        public void TrackComponentRender(string componentType, string mark, TimeSpan elapsed, System.Collections.Generic.IDictionary<string, object>? tags)
        {
            var ms = elapsed.TotalMilliseconds;
            // A non-null tags dictionary is written into directly, so the caller's dictionary
            // keeps these three keys afterwards and loses any earlier values under them.
            tags ??= new Dictionary<string, object>();
            tags["ComponentType"] = componentType;
            tags["Mark"] = mark;
            tags["ElapsedMs"] = ms;

            // The tags travel as scope state for providers that support scopes; the scope closes
            // right after the single log entry.
            using (_logger.BeginScope(tags))
            {
                _logger.LogInformation("ui.component_render type:{ComponentType} name:{Mark} ms:{ElapsedMs}", componentType, mark, ms);
            }

            var summary = $"ui.component_render {Short(componentType)} {Short(mark)} {ms:F0}ms";
            _externalLogging.RecordBreadcrumb(summary);
        }

        /// <inheritdoc />
        public IDisposable Begin(string category, string name, System.Collections.Generic.IDictionary<string, object>? tags = null)
        {
            // StartActivity returns null when no listener samples "OblaDor.UI", so tags are set
            // only when an activity exists.
            var activity = ActivitySource.StartActivity(category + "." + name, ActivityKind.Internal);
            if (activity != null && tags is not null)
            {
                foreach (var kvp in tags)
                    activity.SetTag(kvp.Key, kvp.Value);
            }

            // The closure below captures this stopwatch, the activity and the tags, so the logged
            // time runs until the returned Scope is disposed.
            var sw = Stopwatch.StartNew();
            return new Scope(() =>
            {
                sw.Stop();
                var ms = sw.Elapsed.TotalMilliseconds;
                // Copies the caller's tags so they stay unchanged; category, name and ElapsedMs
                // replace any tag with the same key.
                var scope = new Dictionary<string, object>(tags ?? new Dictionary<string, object>())
                {
                    ["category"] = category,
                    ["name"] = name,
                    ["ElapsedMs"] = ms
                };
                using (_logger.BeginScope(scope))
                {
                    _logger.LogInformation("ui.scope {category}.{name} elapsedMs:{ElapsedMs}", category, name, ms);
                }
                // The activity is ended only after the log entry is written; if no listener
                // sampled it, it is null and nothing happens.
                activity?.Dispose();
            });
        }

        /// <inheritdoc />
        public void TrackPhase(string category, string name, string phase, TimeSpan elapsed, System.Collections.Generic.IDictionary<string, object>? tags = null)
        {
            var ms = elapsed.TotalMilliseconds;
            // Same copy-then-override pattern as Begin, with phase added, and this dictionary is
            // reused below as the event's tags.
            var scope = new Dictionary<string, object>(tags ?? new Dictionary<string, object>())
            {
                ["category"] = category,
                ["name"] = name,
                ["phase"] = phase,
                ["ElapsedMs"] = ms
            };
            using (_logger.BeginScope(scope))
            {
                _logger.LogInformation("ui.phase {category}.{name} phase:{phase} ms:{ElapsedMs}", category, name, phase, ms);
            }

            // Activity.Current is ambient, so the event lands on whatever activity is open in this
            // async flow, for example one from Begin not yet disposed; with none open, only the
            // log entry is written.
            Activity? act = Activity.Current;
            if (act != null)
            {
                var d = new ActivityTagsCollection();
                foreach (var kvp in scope)
                    d.Add(kvp.Key, kvp.Value);
                act.AddEvent(new ActivityEvent("ui.phase", tags: d));
            }
        }

        private static string Short(string? value)
        {
            // Trims, then cuts to the first 48 characters: a 60-character type name keeps 48, and
            // null or blank gives an empty string.
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            var trimmed = value.Trim();
            return trimmed.Length <= 48 ? trimmed : trimmed.Substring(0, 48);
        }

        /// <summary>
        /// Page render için scope.
        /// </summary>
        private sealed class PageRenderScope : IDisposable
        {
            private readonly ILogger _logger;
            private readonly IExternalLogging _externalLogging;
            private readonly string _pageName;
            private readonly bool _firstShow;
            private readonly Stopwatch _sw;
            /// <summary>
            /// Set on the first Dispose so later calls return at once without logging again.
            /// </summary>
            private bool _disposed;

            public PageRenderScope(ILogger logger, IExternalLogging externalLogging, string pageName, bool firstShow)
            {
                _logger = logger;
                _externalLogging = externalLogging;
                _pageName = pageName;
                _firstShow = firstShow;
                _sw = Stopwatch.StartNew();
            }

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _sw.Stop();
                var ms = _sw.Elapsed.TotalMilliseconds;
                _logger.LogInformation("ui.page_render page:{Page} ms:{ElapsedMs} firstShow:{FirstShow}", _pageName, ms, _firstShow);
                _externalLogging.RecordBreadcrumb($"ui.page_render {Trim(_pageName)} {ms:F0}ms first:{_firstShow}");
            }

            private static string Trim(string value)
            {
                if (string.IsNullOrWhiteSpace(value)) return string.Empty;
                // Unlike Short, whitespace is not trimmed and up to 64 characters are kept.
                return value.Length <= 64 ? value : value.Substring(0, 64);
            }
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action _onDispose;
            private int _disposed;
            public Scope(Action onDispose) => _onDispose = onDispose;
            public void Dispose()
            {
                // Exchange sets the flag and returns its old value in one atomic step, so only the
                // first of repeated or concurrent Dispose calls runs the callback.
                if (System.Threading.Interlocked.Exchange(ref _disposed, 1) == 0)
                {
                    _onDispose();
                }
            }
        }
    }
}

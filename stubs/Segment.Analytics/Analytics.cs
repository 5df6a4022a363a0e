// Stand-in for the Segment.Analytics.CSharp package (not served here); written from the app's calls
// in OblaDor.Maui.Application/src/Services/SegmentAnalyticsService.cs. It records each call and
// writes one line per call through System.Diagnostics.Trace (category "Segment"); nothing is sent.
using System.Diagnostics;
using System.Text.Json;
using Segment.Serialization;

namespace Segment.Analytics;

/// <summary>One recorded call: Kind is "Track", "Identify", "Screen" or "Flush".</summary>
public sealed record AnalyticsCall(
    string Kind,
    string? Name,
    IReadOnlyDictionary<string, object?>? Properties,
    string? Category,
    DateTimeOffset Time);

public class Analytics
{
    private static readonly object InstancesLock = new();
    private static readonly List<Analytics> AllInstances = new();

    private readonly object _lock = new();
    private readonly List<AnalyticsCall> _calls = new();

    public Analytics(Configuration configuration)
    {
        Configuration = configuration;
        lock (InstancesLock)
        {
            AllInstances.Add(this);
        }
        Trace.WriteLine($"Analytics created (writeKey length {configuration.WriteKey?.Length ?? 0}, flushAt {configuration.FlushAt}, flushInterval {configuration.FlushInterval})", "Segment");
    }

    public Configuration Configuration { get; }

    /// <summary>Test hook: every call made on this instance, oldest first.</summary>
    public IReadOnlyList<AnalyticsCall> Calls
    {
        get { lock (_lock) { return _calls.ToArray(); } }
    }

    /// <summary>Test hook: every instance created in this process (the app keeps its instance private).</summary>
    public static IReadOnlyList<Analytics> Instances
    {
        get { lock (InstancesLock) { return AllInstances.ToArray(); } }
    }

    public void Track(string name, JsonObject? properties = null) =>
        Record("Track", name, properties, null);

    public void Identify(string userId, Dictionary<string, object>? traits = null) =>
        Record("Identify", userId, traits?.ToDictionary(p => p.Key, p => (object?)p.Value), null);

    public void Screen(string title, JsonObject? properties = null, string category = "") =>
        Record("Screen", title, properties, category);

    public void Flush() => Record("Flush", null, null, null);

    private void Record(string kind, string? name, IDictionary<string, object?>? properties, string? category)
    {
        var copy = properties is null ? null : new Dictionary<string, object?>(properties);
        var call = new AnalyticsCall(kind, name, copy, category, DateTimeOffset.UtcNow);
        lock (_lock)
        {
            _calls.Add(call);
        }
        var props = copy is null ? "" : " " + JsonSerializer.Serialize(copy);
        var cat = string.IsNullOrEmpty(category) ? "" : $" [{category}]";
        Trace.WriteLine($"{kind} {name}{cat}{props}", "Segment");
    }
}

// Stand-in for the Segment.Analytics.CSharp package (not served here); written from the app's calls
// in OblaDor.Maui.Application/src/Services/SegmentAnalyticsService.cs. No network I/O.
namespace Segment.Analytics;

/// <summary>Settings given to <see cref="Analytics"/>; the stand-in only keeps them.</summary>
public class Configuration
{
    public Configuration(string writeKey, int flushAt = 20, int flushInterval = 30)
    {
        WriteKey = writeKey;
        FlushAt = flushAt;
        FlushInterval = flushInterval;
    }

    public string WriteKey { get; }

    /// <summary>Number of queued events that would trigger a send.</summary>
    public int FlushAt { get; }

    /// <summary>Seconds between sends.</summary>
    public int FlushInterval { get; }
}

// Stand-in for the Mindscape.Raygun4Net package (not served here); written from the app's calls in
// OblaDor.Maui.Infrastructure/src/Logging/*.cs and OblaDor.Maui/src/Extensions/MauiBuilderExtensions.cs.
// Nothing is sent or stored on disk.
using System.Diagnostics;

namespace Mindscape.Raygun4Net
{
    /// <summary>The user attached to crash reports.</summary>
    public class RaygunIdentifierMessage
    {
        public RaygunIdentifierMessage(string user)
        {
            Identifier = user;
        }

        public string? Identifier { get; set; }
        public bool IsAnonymous { get; set; }
        public string? Email { get; set; }
        public string? FirstName { get; set; }
        public string? FullName { get; set; }
        public string? UUID { get; set; }

        public override string ToString() =>
            $"{Identifier} (anonymous: {IsAnonymous}, email: {Email}, name: {FullName}, uuid: {UUID})";
    }

    /// <summary>Settings of the crash reporter; the app sets only ApplicationVersion.</summary>
    public class RaygunSettings
    {
        public string? ApplicationVersion { get; set; }
    }
}

namespace Mindscape.Raygun4Net.Breadcrumbs
{
    public class RaygunBreadcrumb
    {
        public string? Message { get; set; }
        public string? MethodName { get; set; }
    }

    /// <summary>Keeps every recorded breadcrumb (test hook: <see cref="Recorded"/>, <see cref="Clear"/>).</summary>
    public static class RaygunBreadcrumbs
    {
        private static readonly object Lock = new();
        private static readonly List<RaygunBreadcrumb> Crumbs = new();

        public static IReadOnlyList<RaygunBreadcrumb> Recorded
        {
            get { lock (Lock) { return Crumbs.ToArray(); } }
        }

        public static void Record(RaygunBreadcrumb crumb)
        {
            lock (Lock)
            {
                Crumbs.Add(crumb);
            }
            Trace.WriteLine($"Breadcrumb: {crumb.Message} ({crumb.MethodName})", "Raygun");
        }

        public static void Clear()
        {
            lock (Lock)
            {
                Crumbs.Clear();
            }
        }
    }
}

namespace Mindscape.Raygun4Net.Offline
{
    /// <summary>How often stored reports would be retried; only kept.</summary>
    public class TimerBasedSendStrategy
    {
        public TimerBasedSendStrategy(TimeSpan interval)
        {
            Interval = interval;
        }

        public TimeSpan Interval { get; }
    }
}

namespace Mindscape.Raygun4Net.Storage
{
    using Mindscape.Raygun4Net.Offline;

    /// <summary>Where offline reports would be kept; the stand-in only keeps the settings.</summary>
    public class LocalApplicationDataCrashReportStore
    {
        public LocalApplicationDataCrashReportStore(TimerBasedSendStrategy sendStrategy, string directory, int maxReports)
        {
            SendStrategy = sendStrategy;
            Directory = directory;
            MaxReports = maxReports;
        }

        public TimerBasedSendStrategy SendStrategy { get; }
        public string Directory { get; }
        public int MaxReports { get; }
    }
}

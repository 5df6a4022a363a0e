// Stand-in for the Raygun4Maui package (not served here); written from the app's calls in
// OblaDor.Maui.Infrastructure/src/Logging/*.cs and OblaDor.Maui/src/Extensions/MauiBuilderExtensions.cs.
// Reports are kept in memory and written through System.Diagnostics.Trace (category "Raygun"); nothing is sent.
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Maui.Hosting;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Storage;

namespace Raygun4Maui
{
    public interface IRaygunMauiUserProvider
    {
        RaygunIdentifierMessage? GetUser();
        void SetUser(RaygunIdentifierMessage? user);
    }

    /// <summary>What <c>AddRaygun</c> hands to the app's configure callback.</summary>
    public class RaygunMauiOptions
    {
        public RaygunSettings RaygunSettings { get; } = new();
        public LocalApplicationDataCrashReportStore? OfflineStore { get; private set; }

        public void UseOfflineStorage(LocalApplicationDataCrashReportStore store) => OfflineStore = store;
    }

    /// <summary>One report handed to <see cref="RaygunMauiClient.SendInBackground"/>, with the user current at that time.</summary>
    public sealed record RaygunReport(Exception Exception, RaygunIdentifierMessage? User, DateTimeOffset Time);

    public class RaygunMauiClient
    {
        private readonly object _lock = new();
        private readonly List<RaygunReport> _reports = new();
        private readonly IRaygunMauiUserProvider? _userProvider;

        public RaygunMauiClient(RaygunMauiOptions options, IRaygunMauiUserProvider? userProvider = null)
        {
            Options = options;
            _userProvider = userProvider;
            Current = this;
            // Like the package, an exception nothing handled (an app crash) is reported.
            AppDomain.CurrentDomain.UnhandledException += (_, e) => SendInBackground((Exception)e.ExceptionObject);
        }

        /// <summary>The client created last.</summary>
        public static RaygunMauiClient? Current { get; private set; }

        public RaygunMauiOptions Options { get; }

        /// <summary>Test hook: every exception sent, oldest first.</summary>
        public IReadOnlyList<RaygunReport> Reports
        {
            get { lock (_lock) { return _reports.ToArray(); } }
        }

        public Task SendInBackground(Exception exception)
        {
            var report = new RaygunReport(exception, _userProvider?.GetUser(), DateTimeOffset.UtcNow);
            lock (_lock)
            {
                _reports.Add(report);
            }
            Trace.WriteLine($"Crash report (version {Options.RaygunSettings.ApplicationVersion}, user {report.User?.Identifier ?? "none"}): {exception.GetType().FullName}: {exception.Message}", "Raygun");
            return Task.CompletedTask;
        }
    }

    public static class RaygunMauiExtensions
    {
        /// <summary>Runs <paramref name="configure"/> now and registers the options and the client as singletons.</summary>
        public static MauiAppBuilder AddRaygun(this MauiAppBuilder builder, Action<RaygunMauiOptions> configure)
        {
            var options = new RaygunMauiOptions();
            configure(options);
            builder.Services.AddSingleton(options);
            builder.Services.AddSingleton(sp => new RaygunMauiClient(options, sp.GetService<IRaygunMauiUserProvider>()));
            return builder;
        }

        public static MauiAppBuilder AddRaygunUserProvider<T>(this MauiAppBuilder builder)
            where T : class, IRaygunMauiUserProvider
        {
            builder.Services.RemoveAll<IRaygunMauiUserProvider>();
            builder.Services.AddSingleton<IRaygunMauiUserProvider, T>();
            return builder;
        }
    }
}

namespace Raygun4Maui.AppEvents
{
    public class RaygunUserChanged
    {
        public RaygunIdentifierMessage? User { get; set; }
    }

    /// <summary>Keeps every published event (test hook: <see cref="Published"/>, <see cref="Clear"/>).</summary>
    public static class RaygunAppEventPublisher
    {
        private static readonly object Lock = new();
        private static readonly List<object> Events = new();

        public static IReadOnlyList<object> Published
        {
            get { lock (Lock) { return Events.ToArray(); } }
        }

        public static void Publish(object appEvent)
        {
            lock (Lock)
            {
                Events.Add(appEvent);
            }
            var text = appEvent is RaygunUserChanged changed ? $"user changed to {changed.User?.ToString() ?? "none"}" : appEvent.ToString();
            Trace.WriteLine($"App event: {text}", "Raygun");
        }

        public static void Clear()
        {
            lock (Lock)
            {
                Events.Clear();
            }
        }
    }
}

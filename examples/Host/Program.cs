// The example host: plays the Android host's part for the app, and no more. Android's MainApplication/MainActivity
// start the app and hand it the phone's events; here stubs/MauiPlatform is the phone and standard input the user.
// It installs the platform stand-in, calls MauiProgram.CreateMauiApp(), creates the App and its window (AppShell and
// the startup page come up), then reads one event per line (see Help below). Standard output is the "screen":
// command results ("> ok"), dumps of the current page, and "! ..." lines for what the app asked of the phone
// (launcher, browser, e-mail, dialer, alerts) and for exceptions on the UI loop. Trace output of the stand-ins and
// the app's logging (Serilog's Debug sink writes through Trace) go to stderr, or to the file named by $HOST_LOG.
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using BarcodeScanning;
using MauiPlatform;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Core.Models;
using OneSignalSDK.DotNet;

namespace OblaDor.Maui.Host;

public static class Program
{
    private const string Help =
        "commands: dump | tap <Command> [arg] | type <text> | go <route> | back | link <uri> | push <url> | scan <code>\n" +
        "          check <value> | answer yes|no | sleep | resume | signin <id> <first> <last> <email> | wait [ms] | help | quit";

    private static readonly TextWriter Screen = TextWriter.Synchronized(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    private static readonly Dictionary<IList, int> Shown = new();
    private static readonly bool Echo = Console.IsInputRedirected;

    public static async Task<int> Main()
    {
        // Logging: everything but the screen goes to $HOST_LOG or stderr (also stray Console.Out writes).
        var logPath = Environment.GetEnvironmentVariable("HOST_LOG");
        var log = TextWriter.Synchronized(string.IsNullOrEmpty(logPath)
            ? new StreamWriter(Console.OpenStandardError()) { AutoFlush = true }
            : new StreamWriter(logPath, append: true) { AutoFlush = true });
        Console.SetOut(log);
        Trace.Listeners.Clear();
        Trace.Listeners.Add(new TextWriterTraceListener(log));
        Trace.AutoFlush = true;
        TaskScheduler.UnobservedTaskException += (_, e) => { log.WriteLine($"[host] unobserved task exception: {e.Exception}"); Say($"! task exception: {Short(e.Exception.GetBaseException())}"); };

        // The phone: device services and the UI loop. Its sandbox ($MAUIPLATFORM_DATA, else a fresh temp folder that
        // is removed at exit, like a fresh install) also holds the Couchbase Lite databases unless $CBL_STUB_DIR is set.
        MauiPlatformHost.Install();
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CBL_STUB_DIR")))
            Environment.SetEnvironmentVariable("CBL_STUB_DIR", Directory.CreateDirectory(Path.Combine(MauiPlatformHost.DataDirectory, "couchbase")).FullName);
        MauiPlatformHost.Loop.UnhandledException += ex => log.WriteLine($"[host] exception on the UI loop: {ex}");
        log.WriteLine($"[host] device data {MauiPlatformHost.DataDirectory}, databases {Environment.GetEnvironmentVariable("CBL_STUB_DIR")}");

        try
        {
            // What MainApplication.CreateMauiApp and the activity's OnCreate do: build the app, create App and Window.
            var app = await MauiPlatformHost.Invoke(MauiProgram.CreateMauiApp);
            await MauiPlatformHost.StartAsync(app);
            await SettleAsync();
            Say("> ok (started; type help for the commands)");
        }
        catch (Exception ex)
        {
            log.WriteLine($"[host] start failed: {ex}");
            Say($"> error: the app did not start: {Short(ex)}");
            FlushRecorded();
            return 1;
        }

        using var poll = new Timer(_ => FlushRecorded(), null, 500, 500);
        while (Console.In.ReadLine() is { } line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith('#')) continue;
            if (Echo) Say($"$ {line}");
            var parts = line.Split(' ', 2, StringSplitOptions.TrimEntries);
            var (verb, rest) = (parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[1] : "");
            if (verb is "quit" or "exit") break;
            try
            {
                var note = await RunAsync(verb, rest);
                await SettleAsync();
                FlushRecorded();
                Say(note is null ? "> ok" : $"> ok ({note})");
            }
            catch (Exception ex)
            {
                log.WriteLine($"[host] '{line}' failed: {ex}");
                await SettleAsync();
                FlushRecorded();
                Say($"> error: {Short(ex)}");
            }
        }

        // The user swipes the app away.
        FlushRecorded();
        await Task.WhenAny(MauiPlatformHost.StopAsync(), Task.Delay(5000));
        Say("> bye");
        return 0;
    }

    /// <summary>Runs one event; returns an optional note for the "> ok" line.</summary>
    private static async Task<string?> RunAsync(string verb, string rest)
    {
        switch (verb)
        {
            case "help": Say(Help); return null;
            case "dump": Say(await MauiPlatformHost.Invoke(Screens.Dump)); return null;
            case "tap": return await Screens.TapAsync(rest);
            case "type": await MauiPlatformHost.Invoke(() => Screens.Type(rest)); return null;
            case "go": await MauiPlatformHost.InvokeAsync(() => Shell.Current.GoToAsync(Need(rest, "go <route>"))); return null;
            case "back": return await MauiPlatformHost.BackButtonAsync() ? null : "nothing handled it: Android would close the app";
            case "link": await MauiPlatformHost.SendAppLinkAsync(new Uri(Need(rest, "link <uri>"))); return null;
            case "push": await MauiPlatformHost.Invoke(() => OneSignal.Notifications.RaiseClicked(Need(rest, "push <url>"))); return null;
            case "scan":
                var code = Need(rest, "scan <code>");
                var read = await MauiPlatformHost.Invoke(() => Screens.Find<CameraView>(Screens.CurrentPage())
                    is { } camera ? camera.RaiseDetection([new BarcodeResult(code, code)])
                    : throw new InvalidOperationException("no camera view on the current page"));
                return read ? null : throw new InvalidOperationException("the camera is off, paused or has no detection command");
            case "sleep": await MauiPlatformHost.SleepAsync(); return null;
            case "resume": await MauiPlatformHost.ResumeAsync(); return null;
            case "check": await MauiPlatformHost.Invoke(() => Screens.Check(Need(rest, "check <value>"))); return null;
            case "answer":
                // The user's answer to the alerts that follow (a confirmation's Yes or No); the phone starts with No.
                var yes = Need(rest, "answer yes|no") == "yes";
                MauiPlatformHost.AlertAnswer = _ => yes;
                return null;
            case "signin":
                // Stands in for the sign-in service: MSAL's web view exists only on the phone. IdentityService publishes
                // this notification after MSAL returns; the stand-in server accepts any non-empty Bearer token.
                var a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (a.Length != 4) throw new ArgumentException("usage: signin <id> <first> <last> <email>");
                var mediator = MauiPlatformHost.MauiApp!.Services.GetRequiredService<IMediator>();
                await MauiPlatformHost.InvokeAsync(() => mediator.Publish(
                    new UserChangedNotification(new User(a[0], a[1], a[2], a[3], ""), "stand-in-id-token")));
                return null;
            case "wait": await Task.Delay(int.TryParse(rest, out var ms) ? ms : 2000); return null;
            default: throw new ArgumentException($"unknown command '{verb}'\n{Help}");
        }
    }

    private static string Need(string arg, string usage) => arg.Length > 0 ? arg : throw new ArgumentException($"usage: {usage}");

    /// <summary>
    /// Waits until the app is idle: the UI loop has drained, and the screen has stayed the same for two looks 250 ms
    /// apart (async work such as sync and live queries changes it), at most $HOST_SETTLE_MS (default 5000) ms.
    /// </summary>
    private static async Task SettleAsync()
    {
        var max = int.TryParse(Environment.GetEnvironmentVariable("HOST_SETTLE_MS"), out var m) ? m : 5000;
        var watch = Stopwatch.StartNew();
        string? before = null;
        var same = 0;
        while (watch.ElapsedMilliseconds < max)
        {
            await MauiPlatformHost.IdleAsync();
            string now;
            try { now = await MauiPlatformHost.Invoke(Screens.Dump); }
            catch (Exception ex) { now = ex.GetType().Name; }
            same = now == before ? same + 1 : 0;
            if (same >= 2) return;
            before = now;
            await Task.Delay(250);
        }
    }

    /// <summary>Prints what the app asked of the phone since the last call, and exceptions on the UI loop.</summary>
    private static void FlushRecorded()
    {
        lock (Shown)
        {
            Show(Recorded.Launched, u => $"! launched: {u}");
            Show(Recorded.OpenedFiles, f => $"! opened file: {f}");
            Show(Recorded.Browsed, u => $"! browsed: {u}");
            Show(Recorded.Emails, e => $"! email: to {string.Join(",", e.To ?? [])} subject '{e.Subject}'");
            Show(Recorded.Dialed, n => $"! dialed: {n}");
            Show(Recorded.Alerts, t => $"! alert: {t}");
            Show(Recorded.LoopExceptions, e => $"! exception on the UI loop: {Short(e)}");
        }
    }

    private static void Show<T>(List<T> list, Func<T, string> text)
    {
        T[] fresh;
        lock (list)
        {
            Shown.TryGetValue(list, out var from);
            fresh = list.Skip(from).ToArray();
            Shown[list] = list.Count;
        }
        foreach (var item in fresh) Say(text(item));
    }

    internal static void Say(string text) => Screen.WriteLine(text);

    internal static string Short(Exception ex)
    {
        while (ex is TargetInvocationException or AggregateException && ex.InnerException is { } inner) ex = inner;
        var at = new StackTrace(ex, false).GetFrames().Select(f => f.GetMethod())
            .FirstOrDefault(mb => mb?.DeclaringType?.Namespace?.StartsWith("OblaDor.Maui") == true && mb.DeclaringType.Namespace != typeof(Program).Namespace);
        return $"{ex.GetType().Name}: {ex.Message}" + (at is null ? "" : $" (at {at.DeclaringType!.FullName}.{at.Name})");
    }
}

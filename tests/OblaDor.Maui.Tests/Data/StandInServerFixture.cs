/*
 * Starts the server DLL named in this test assembly's metadata as a child dotnet process, waits up
 * to 30 seconds for it to print its listening URL, and exposes that URL as BaseUrl. The process
 * and its children are killed on Dispose.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace OblaDor.Maui.Tests.Data;

[CollectionDefinition(Name)]
public sealed class StandInServerCollection : ICollectionFixture<StandInServerFixture>
{
    public const string Name = "stand-in server";
}

/// <summary>Runs stubs/StandInServer on a free port for the tests of the collection.</summary>
public sealed partial class StandInServerFixture : IDisposable
{
    private readonly Process _process;

    public StandInServerFixture()
    {
        // Single throws if a key is missing or repeated, so a build without both entries fails at
        // fixture setup.
        string Metadata(string key) => typeof(StandInServerFixture).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value!;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        // Port 0 lets the server pick a free port, so the real port is known only from its output.
        foreach (var argument in (string[])[Metadata("StandInServerDll"), "--port", "0", "--data", Metadata("StandInServerData")])
        {
            start.ArgumentList.Add(argument);
        }
        var ready = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        _process = new Process { StartInfo = start, EnableRaisingEvents = true };
        _process.OutputDataReceived += (_, e) =>
        {
            if (e.Data is not null && ListeningLine().Match(e.Data) is { Success: true } match)
            {
                ready.TrySetResult(match.Groups[1].Value);
            }
        };
        // Error output is read and dropped so the child cannot block on a full pipe.
        _process.ErrorDataReceived += (_, _) => { };
        // If the process exits first, Wait below throws at once instead of waiting out the
        // timeout; TrySet keeps whichever outcome came first.
        _process.Exited += (_, _) => ready.TrySetException(new InvalidOperationException($"StandInServer exited with {_process.ExitCode}."));
        _process.Start();
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        if (!ready.Task.Wait(TimeSpan.FromSeconds(30)))
        {
            Dispose();
            throw new TimeoutException("StandInServer did not report that it listens.");
        }
        BaseUrl = ready.Task.Result;
    }

    /// <summary>http://127.0.0.1:PORT</summary>
    public string BaseUrl { get; }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill(entireProcessTree: true);
            _process.WaitForExit();
        }
        _process.Dispose();
    }

    [GeneratedRegex(@"listening on (http://127\.0\.0\.1:\d+)")]
    private static partial Regex ListeningLine();
}

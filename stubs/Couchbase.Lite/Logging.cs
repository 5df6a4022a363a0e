// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Text;

namespace Couchbase.Lite.Logging;

public enum LogLevel
{
    Debug,
    Verbose,
    Info,
    Warning,
    Error,
    None
}

[Flags]
public enum LogDomain
{
    None = 0,
    Database = 1 << 0,
    Query = 1 << 1,
    Replicator = 1 << 2,
    Network = 1 << 3,
    Listener = 1 << 4,
    All = Database | Query | Replicator | Network | Listener
}

/// <summary>Base of the custom sinks: receives every message at or above <see cref="Level"/>.</summary>
public abstract class BaseLogSink
{
    protected BaseLogSink(LogLevel level) => Level = level;

    public LogLevel Level { get; }

    protected abstract void WriteLog(LogLevel level, LogDomain domain, string message);

    internal void Emit(LogLevel level, LogDomain domain, string message)
    {
        if (Level != LogLevel.None && level >= Level)
        {
            WriteLog(level, domain, message);
        }
    }
}

/// <summary>Writes messages to cbl.log in a directory, rotating at MaxSize and keeping MaxKeptFiles files.</summary>
public sealed class FileLogSink
{
    private readonly object _sync = new();

    public FileLogSink(LogLevel level, string directory)
    {
        ArgumentException.ThrowIfNullOrEmpty(directory);
        Level = level;
        Directory = directory;
    }

    public LogLevel Level { get; }

    public string Directory { get; }

    public int MaxKeptFiles { get; init; } = 2;

    public long MaxSize { get; init; } = 512 * 1024;

    internal void Emit(LogLevel level, LogDomain domain, string message)
    {
        if (Level == LogLevel.None || level < Level)
        {
            return;
        }
        var line = $"{DateTimeOffset.Now:o} {level} {domain}: {message}{Environment.NewLine}";
        lock (_sync)
        {
            try
            {
                System.IO.Directory.CreateDirectory(Directory);
                var path = Path.Combine(Directory, "cbl.log");
                if (MaxSize > 0 && File.Exists(path) && new FileInfo(path).Length + line.Length > MaxSize)
                {
                    Rotate(path);
                }
                File.AppendAllText(path, line, Encoding.UTF8);
            }
            catch (IOException)
            {
                // A log line that cannot be written is dropped.
            }
        }
    }

    private void Rotate(string path)
    {
        // MaxKeptFiles counts the current file and the rotated ones (cbl.1.log is the newest).
        var kept = Math.Max(MaxKeptFiles, 1);
        if (kept == 1)
        {
            File.Delete(path);
            return;
        }
        File.Delete(Path.Combine(Directory, $"cbl.{kept - 1}.log"));
        for (var i = kept - 2; i >= 1; i--)
        {
            var older = Path.Combine(Directory, $"cbl.{i}.log");
            if (File.Exists(older))
            {
                File.Move(older, Path.Combine(Directory, $"cbl.{i + 1}.log"), overwrite: true);
            }
        }
        File.Move(path, Path.Combine(Directory, "cbl.1.log"), overwrite: true);
    }
}

/// <summary>Process-wide log sinks.</summary>
public static class LogSinks
{
    public static BaseLogSink? Custom { get; set; }

    public static FileLogSink? File { get; set; }
}

/// <summary>The library's own diagnostics, handed to the configured sinks.</summary>
internal static class Log
{
    public static void Write(LogLevel level, LogDomain domain, string message)
    {
        try
        {
            LogSinks.Custom?.Emit(level, domain, message);
            LogSinks.File?.Emit(level, domain, message);
        }
        catch
        {
            // A failing sink must not break the caller.
        }
    }
}

// Stand-in for the outside servers the OblaDor app talks to (Couchbase Sync Gateway, product-data API,
// image host, telemetry ingestion), written for this app's tests and host.
//
// This file: the command line.

namespace StandInServer;

public sealed class Options
{
    public int Port { get; private set; } = 4984;
    public string DataFolder { get; private set; } = DefaultDataFolder();
    public string Database { get; private set; } = "oblador";
    public string User { get; private set; } = "sync";
    public string Password { get; private set; } = "sync";

    /// <summary>When set, the only accepted Bearer token; otherwise any non-empty token is accepted.</summary>
    public string? Bearer { get; private set; }

    public string FunctionKey { get; private set; } = "stand-in-function-key";
    public Dictionary<string, string> Placeholders { get; } = new(StringComparer.Ordinal);

    private const string Usage = """
        usage: StandInServer [--port 4984] [--data <dir>] [--db oblador] [--user sync] [--password sync]
                             [--bearer <token>] [--function-key stand-in-function-key] [--set name=value]...
          --port          port on 127.0.0.1 (0 = any free port; the ready line names it)
          --data          seed folder (default: data/ next to StandInServer.csproj)
          --db            Sync Gateway database name
          --user/--password  accepted Basic credentials
          --bearer        accepted Bearer token (default: any non-empty token)
          --function-key  x-functions-key of POST /api/RetrieveProductData
          --set           overrides a seed placeholder of data/placeholders.json, e.g. --set areaHome=Home
        """;

    /// <summary>Returns null (after printing the usage) for --help or a malformed command line.</summary>
    public static Options? Parse(string[] args)
    {
        var options = new Options();
        for (var i = 0; i < args.Length; i++)
        {
            var arg = args[i];
            string? inline = null;
            if (arg.StartsWith("--") && arg.Contains('='))
            {
                inline = arg[(arg.IndexOf('=') + 1)..];
                arg = arg[..arg.IndexOf('=')];
            }
            if (arg is "--help" or "-h")
            {
                Console.WriteLine(Usage);
                return null;
            }
            var value = inline ?? (i + 1 < args.Length ? args[++i] : null);
            if (value is null)
            {
                return Fail($"{arg} needs a value");
            }
            switch (arg)
            {
                case "--port" when int.TryParse(value, out var port) && port is >= 0 and <= 65535:
                    options.Port = port;
                    break;
                case "--data":
                    options.DataFolder = Path.GetFullPath(value);
                    break;
                case "--db":
                    options.Database = value;
                    break;
                case "--user":
                    options.User = value;
                    break;
                case "--password":
                    options.Password = value;
                    break;
                case "--bearer":
                    options.Bearer = value;
                    break;
                case "--function-key":
                    options.FunctionKey = value;
                    break;
                case "--set" when value.Contains('='):
                    options.Placeholders[value[..value.IndexOf('=')]] = value[(value.IndexOf('=') + 1)..];
                    break;
                default:
                    return Fail($"unknown or malformed option {arg} {value}");
            }
        }
        return options;
    }

    private static Options? Fail(string message)
    {
        Console.Error.WriteLine($"StandInServer: {message}");
        Console.Error.WriteLine(Usage);
        return null;
    }

    /// <summary>data/ beside StandInServer.csproj (found by walking up from the binary), else data/ beside the binary.</summary>
    private static string DefaultDataFolder()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            if (File.Exists(Path.Combine(dir.FullName, "StandInServer.csproj")) && Directory.Exists(Path.Combine(dir.FullName, "data")))
            {
                return Path.Combine(dir.FullName, "data");
            }
        }
        return Path.Combine(AppContext.BaseDirectory, "data");
    }
}

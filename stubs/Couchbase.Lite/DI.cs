// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
namespace Couchbase.Lite.DI;

/// <summary>Gives the directory databases (and default log files) live in.</summary>
public interface IDefaultDirectoryResolver
{
    string DefaultDirectory();
}

/// <summary>The library's small service locator.</summary>
public static class Service
{
    private static readonly Dictionary<Type, Func<object>> Factories = new()
    {
        [typeof(IDefaultDirectoryResolver)] = () => new DefaultDirectoryResolver()
    };

    internal static void Register<T>(Func<T> factory) where T : class
    {
        lock (Factories) Factories[typeof(T)] = factory;
    }

    public static T? GetInstance<T>() where T : class
    {
        Func<object>? factory;
        lock (Factories) Factories.TryGetValue(typeof(T), out factory);
        return factory?.Invoke() as T;
    }
}

/// <summary>$CBL_STUB_DIR when set, else LocalApplicationData/CouchbaseLite.</summary>
internal sealed class DefaultDirectoryResolver : IDefaultDirectoryResolver
{
    public string DefaultDirectory()
    {
        var configured = Environment.GetEnvironmentVariable("CBL_STUB_DIR");
        return !string.IsNullOrEmpty(configured)
            ? configured
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CouchbaseLite");
    }
}

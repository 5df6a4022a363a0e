using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Infrastructure.Extensions;

namespace OblaDor.Maui.Tests.Data;

/// <summary>
/// The data layer as the app's MauiProgram joins it (UseDataServices, AddCalrorenOblaDorHttpClient,
/// AddImageUrlValidator) from the app's appsettings.json, pointed at the stand-in server, over a fresh
/// database directory. Only for tests of the stand-in server collection, which run one at a time:
/// the directory is passed through the process-wide CBL_STUB_DIR.
/// </summary>
public sealed class AppServices : IDisposable
{
    private readonly string _directory = Path.Combine(Path.GetTempPath(), "oblador-tests", Guid.NewGuid().ToString("N"));

    public AppServices(StandInServerFixture server, string? syncEndpoint = null)
    {
        var overrides = new Dictionary<string, string?> { ["CalrorenOblaDorHttpClient:BaseUrl"] = server.BaseUrl + "/" };
        for (var i = 0; i < 5; i++)
        {
            overrides[$"DataSourceConfiguration:SyncConfigurations:{i}:EndpointUrl"] = syncEndpoint ?? server.BaseUrl.Replace("http:", "ws:") + "/oblador";
        }
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection(overrides)
            .Build();

        // Read by the Couchbase Lite replacement's default directory resolver when the data source is built.
        Environment.SetEnvironmentVariable("CBL_STUB_DIR", _directory);
        Services = new ServiceCollection()
            .AddLogging()
            .AddCouchbase(
                options =>
                {
                    configuration.GetSection("DataSourceConfiguration").Bind(options);
                },
                options => configuration.GetSection("DataModelConfiguration").Bind(options))
            .AddCalrorenOblaDorHttpClient(options => configuration.GetSection("CalrorenOblaDorHttpClient").Bind(options), true)
            .AddImageUrlValidator(true)
            .BuildServiceProvider();
    }

    public ServiceProvider Services { get; }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>The registered keyed data source the repositories use.</summary>
    public IDataSource DataSource => Services.GetRequiredKeyedService<IDataSource>("CouchbaseLiteDatabase");

    /// <summary>Signs the sync in (the stand-in accepts any bearer token) and returns it.</summary>
    public ISyncService SignedInSync()
    {
        var sync = Get<ISyncService>();
        sync.LogIn("stand-in-id-token");
        return sync;
    }

    public void Dispose()
    {
        Services.Dispose();
        try
        {
            Directory.Delete(_directory, recursive: true);
        }
        catch (IOException)
        {
        }
    }
}

/*
 * Fluent MauiAppBuilder extensions that register services and bind their options from named
 * configuration sections. Each method returns the same builder, so calls chain. Most bind lambdas
 * capture the builder and read builder.Configuration only when the registered service invokes
 * them, so their sections only need to exist by then. AddApplicationInsights reads configuration
 * right away, so ConfigureConfigurationSources must come earlier in the chain.
 */
using OblaDor.Maui.Application.Logging;
using OblaDor.Maui.Infrastructure.Data.Configuration;
using OblaDor.Maui.Infrastructure.Extensions;
using OblaDor.Maui.Infrastructure.Identity;
using OblaDor.Maui.Infrastructure.Logging;
using Extensions.CouchbaseLite.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Storage;
using Raygun4Maui;

namespace OblaDor.Maui.Extensions;

public static class MauiBuilderExtensions
{
    public static MauiAppBuilder ConfigureConfigurationSources(
        this MauiAppBuilder builder,
        Action<IConfigurationBuilder> configure)
    {
        // Builds a separate configuration from the caller's sources, then adds it as a source of
        // the builder's configuration. Its keys therefore take precedence over same-named keys
        // from sources added earlier.
        var configurationBuilder = new ConfigurationBuilder();
        configure(configurationBuilder);
        var configuration = configurationBuilder.Build();

        builder.Configuration.AddConfiguration(configuration);
        return builder;
    }

    public static MauiAppBuilder ConfigureServices(
        this MauiAppBuilder builder,
        Action<IServiceCollection> configure)
    {
        configure(builder.Services);
        return builder;
    }

    public static MauiAppBuilder UseAzureB2CAuthentication(this MauiAppBuilder builder)
    {
        // The options callback's second argument is ignored; only the AzureB2CAuthentication
        // section is bound onto the options.
        builder.Services.AddAuthServices((options, _) =>
        {
            builder.Configuration.GetSection("AzureB2CAuthentication")
                .Bind(options);
        });

        return builder;
    }

    public static MauiAppBuilder UseLoggingServices(this MauiAppBuilder builder)
    {
        builder.Services.AddSerilogInfrastructure(builder.Logging, (options) =>
        {
            var section = builder.Configuration.GetSection("LogConfiguration");
            section.Bind(options);
        });
        
        return builder;
    }

    public static MauiAppBuilder UseDataServices(this MauiAppBuilder builder)
    {
        // Two separate option objects are bound, each from its own section: one for the data
        // source and one for the data model.
        builder.Services.AddCouchbase(
            (DataSourceConfiguration options) =>
            {
                var section = builder.Configuration.GetSection("DataSourceConfiguration");
                section.Bind(options);
            },
            (DataModelConfiguration options) =>
            {
                var section = builder.Configuration.GetSection("DataModelConfiguration");
                section.Bind(options);
            });
        
        return builder;
    }
    
    public static MauiAppBuilder AddRaygun(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton<IRaygunMauiUserProvider, CustomRaygunMauiUserProvider>();
        builder.Services.AddSingleton<IExternalLogging, RaygunLoggingService>();

        builder.AddRaygun(options =>
        {
            // Offline crash reports are kept under the app data directory. CreateDirectory does
            // nothing if the folder exists, so repeated startups do not fail here.
            var raygunDataDirectory = Path.Combine(FileSystem.AppDataDirectory, "RaygunOfflineStorage");
            Directory.CreateDirectory(raygunDataDirectory);

            // Stored reports are retried on a 30-second timer, and 50 is passed as the store's
            // report limit.
            var sendStrategy = new Mindscape.Raygun4Net.Offline.TimerBasedSendStrategy(TimeSpan.FromSeconds(30));
            var localStorage = new Mindscape.Raygun4Net.Storage.LocalApplicationDataCrashReportStore(sendStrategy, raygunDataDirectory, 50);

            options.UseOfflineStorage(localStorage);
            // The reported version joins the app version and build strings with a dot; for
            // example, 2.1 and 45 give 2.1.45.
            options.RaygunSettings.ApplicationVersion = Microsoft.Maui.ApplicationModel.AppInfo.VersionString + "." + Microsoft.Maui.ApplicationModel.AppInfo.BuildString;
        });

        builder.AddRaygunUserProvider<CustomRaygunMauiUserProvider>();
        return builder;
    }
    
    public static MauiAppBuilder AddApplicationInsights(this MauiAppBuilder builder)
    {
        // GetRequiredSection throws at startup if the ApplicationInsights section is absent.
        // Missing keys inside it read as null, and a missing DisableTelemetry reads as false.
        var applicationInsightsSection = builder.Configuration.GetRequiredSection("ApplicationInsights");
        var instrumentationKey = applicationInsightsSection.GetValue<string>("InstrumentationKey");
        var ingestionEndpoint = applicationInsightsSection.GetValue<string>("IngestionEndpoint");
        var liveEndpoint = applicationInsightsSection.GetValue<string>("LiveEndpoint");
        var applicationId = applicationInsightsSection.GetValue<string>("ApplicationId");
        var disableTelemetry = applicationInsightsSection.GetValue<bool>("DisableTelemetry");
        
        // Builds a semicolon-separated key=value connection string; for example, a null
        // ApplicationId leaves an empty value after its equals sign.
        builder.Services.AddApplicationInsights(
            $"InstrumentationKey={instrumentationKey};" +
            $"IngestionEndpoint={ingestionEndpoint};" +
            $"LiveEndpoint={liveEndpoint};" +
            $"ApplicationId={applicationId}",
            disableTelemetry);
        
        return builder;
    }

    public static MauiAppBuilder AddCalrorenOblaDorHttpClient(this MauiAppBuilder builder)
    {
        // Options are bound from the CalrorenOblaDorHttpClient section when invoked, and the true
        // flag is passed through to the registration unchanged.
        builder.Services.AddCalrorenOblaDorHttpClient(
            options =>
            {
                var section = builder.Configuration.GetSection("CalrorenOblaDorHttpClient");
                section.Bind(options);
            },
            true);

        return builder;
    }

    public static MauiAppBuilder AddImageUrlValidator(this MauiAppBuilder builder)
    {
        builder.Services.AddImageUrlValidator(true);

        return builder;
    }
}

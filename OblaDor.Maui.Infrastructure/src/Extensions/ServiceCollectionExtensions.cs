/*
 * Registers the infrastructure layer with the dependency-injection container: the Couchbase Lite
 * data source, data models, repositories, services, Serilog logging, Application Insights
 * telemetry and two named HTTP clients. Each method returns the same IServiceCollection, so calls
 * can be chained. Options are bound through configuration delegates and mostly read lazily by
 * factory lambdas when a service is first resolved. AddSerilogInfrastructure is the exception: it
 * builds a provider immediately and so needs AddApplicationInsights to have been called first.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Services;
using OblaDor.Maui.Infrastructure.Data.Configuration;
using OblaDor.Maui.Infrastructure.Data.Models;
using OblaDor.Maui.Infrastructure.Data.Repositories;
using OblaDor.Maui.Infrastructure.HttpClients.CalrorenOblaDorHttpClient;
using OblaDor.Maui.Infrastructure.HttpClients.ImageUrlValidatorHttpClient;
using OblaDor.Maui.Infrastructure.Logging;
using OblaDor.Maui.Infrastructure.Services;
using Couchbase.Lite.DI;
using Couchbase.Lite.Logging;
using Extensions.CouchbaseLite.Configuration;
using Extensions.CouchbaseLite.Logging;
using Extensions.CouchbaseLite.Services;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Serilog;
using System.Diagnostics;

namespace OblaDor.Maui.Infrastructure.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddCouchbase(this IServiceCollection services, Action<DataSourceConfiguration> dataSourceConfigurationAction, Action<DataModelConfiguration> dataModelConfigurationAction)
        {
            // Both option types are only configured here; their values are read by the factories
            // below when those run.
            services.AddOptions<DataSourceConfiguration>()
                .Configure(dataSourceConfigurationAction);

            services.AddOptions<DataModelConfiguration>()
               .Configure(dataModelConfigurationAction);

            #region Data Model DI

            services.AddSingleton<IDataSourceManager, DataSourceManager>();
            services.AddSingleton<ISyncService, SyncService>();

            // Data models are singletons, so each one is shared across the app for the provider's
            // lifetime.
            services.AddSingleton<IAllMarketDataModel, AllMarketDataModel>();
            services.AddSingleton<IScanAndGoDataModel, ScanAndGoDataModel>();
            services.AddSingleton<IMarketDataModel, MarketDataModel>();
            services.AddSingleton<IProfileDataModel, ProfileDataModel>();
            services.AddSingleton<IMarketContentBlockDataModel, MarketContentBlockDataModel>();
            services.AddSingleton<IMarketPlanTabItemDataModel, MarketPlanTabItemDataModel>();
            services.AddSingleton<IMarketPlanItemDataModel, MarketPlanItemDataModel>();
            services.AddSingleton<IConfigurationItemDataModel, ConfigurationItemDataModel>();
            services.AddSingleton<IFilterDataModel, FilterDataModel>();
            services.AddSingleton<IBrandDetailDataModel, BrandDetailDataModel>();
            services.AddSingleton<IExhibitorBrandDataModel, ExhibitorBrandDataModel>();
            services.AddSingleton<IBlobPhotoDataModel, BlobPhotoDataModel>();
            services.AddSingleton<IPhotoDataModel, PhotoDataModel>();

            // A factory passes the keyed data source, the unwrapped DataModelConfiguration value
            // and the provider itself to the deserializer's constructor.
            services.AddSingleton<IDataModelDeserializer, DataModelDeserializer>((serviceProvider) => 
            {
                var dataSource = serviceProvider.GetRequiredKeyedService<IDataSource>("CouchbaseLiteDatabase");
                var config = serviceProvider.GetRequiredService<IOptions<DataModelConfiguration>>().Value;
                    return new DataModelDeserializer(dataSource, config, serviceProvider);
            });

            services.AddTransient<ILiveService, LiveService>();

            #endregion

            #region Extensions.CouchbaseLite DI
            // As a singleton, this factory runs on first resolution. It sets the process-wide
            // LogSinks.Custom, and LogSinks.File when enabled, as side effects, so Couchbase Lite
            // logging is set up only once something first resolves the data source.
            services.AddKeyedSingleton<IDataSource, CouchbaseDataSource>("CouchbaseLiteDatabase", (serviceProvider, obj) =>
            {
                var config = serviceProvider.GetRequiredService<IOptions<DataSourceConfiguration>>().Value;
                var loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
                LogSinks.Custom = new CustomCbLiteLogSink(loggerFactory.CreateLogger<CustomCbLiteLogSink>(), config.LogLevel);

                if (config.LogFileConfiguration.Enable)
                {
                    var logPath = config.LogFileConfiguration.Path;
                    // The directory resolver comes from the Couchbase Lite DI Service, not from
                    // this container. A null result throws ArgumentNullException before any file
                    // sink is set.
                    var defaultDirectoryResolver = Service.GetInstance<IDefaultDirectoryResolver>();
                    ArgumentNullException.ThrowIfNull(defaultDirectoryResolver, nameof(defaultDirectoryResolver));

                    // A null or empty configured path falls back to the resolver's default
                    // directory.
                    if (String.IsNullOrEmpty(logPath))
                    {
                        logPath = defaultDirectoryResolver.DefaultDirectory();
                    }

                    // File logging uses the same LogLevel as the custom sink, with rotation
                    // limited by MaxKeptFiles and MaxSize.
                    LogSinks.File = new FileLogSink(config.LogLevel, logPath)
                    {
                        MaxKeptFiles = config.LogFileConfiguration.MaxKeptFiles,
                        MaxSize = config.LogFileConfiguration.MaxSize
                    };
                }

                return CouchbaseDataSource.Create(config, null, loggerFactory);
            });

            #endregion

            #region Repositories DI

            // Repositories are transient. A singleton service that depends on one keeps the
            // instance it first received for its whole lifetime.
            services.AddTransient<IActivityRepository, ActivityRepository>();
            services.AddTransient<IBrandRepository, BrandRepository>();
            services.AddTransient<IConfigurationRepository, ConfigurationRepository>();
            services.AddTransient<IFilterRepository, FilterRepository>();
            services.AddTransient<IMarketContentBlockRepository, MarketContentBlockRepository>();
            services.AddTransient<IMarketPlanRepository, MarketPlanRepository>();
            services.AddTransient<IMarketRepository, MarketRepository>();
            services.AddTransient<IPhotoRepository, PhotoRepository>();
            services.AddTransient<IProductScanRepository, ProductScanRepository>();

            #endregion

            #region Services DI

            // Lifetimes are mixed: the Brand, Filter, Photo and UpgradeRequirement services are
            // singletons and the others are transient.
            services.AddTransient<IActivityService, ActivityService>();
            services.AddSingleton<IBrandService, BrandService>();
            services.AddTransient<IConfigurationService, ConfigurationService>();
            services.AddSingleton<IFilterService, FilterService>();
            services.AddTransient<IMarketContentBlockService, MarketContentBlockService>();
            services.AddTransient<IMarketPlanService, MarketPlanService>();
            services.AddTransient<IMarketService, MarketService>();
            services.AddSingleton<IPhotoService, PhotoService>();
            services.AddTransient<IProductScanService, ProductScanService>();
            services.AddTransient<IProductService, ProductService>();
            services.AddSingleton<IUpgradeRequirementService, UpgradeRequirementService>();
            #endregion

            return services;
        }

        public static IServiceCollection AddSerilogInfrastructure(this IServiceCollection services, ILoggingBuilder loggingBuilder, Action<LogConfiguration> configureOption)
        {
            services.AddOptions<LogConfiguration>()
            .Configure(configureOption);

            // Building a provider here creates a separate container with its own singletons, so
            // the TelemetryConfiguration used below is a different instance from the one the app's
            // final provider returns. GetRequiredService throws if AddApplicationInsights has not
            // been called yet.
            var startup = services.BuildServiceProvider();
            var logConfiguration = startup.GetRequiredService<IOptions<LogConfiguration>>().Value;

            // The Verbose minimum level sends every event to Application Insights as traces. The
            // Debug output is a sub-logger that admits only events PropertyValueStartsWith accepts
            // for SourceContext against DebugNamespaces, at DebugLevel and above.
            var logger = new LoggerConfiguration()
                .Enrich.When(logevent => logevent.IsUserChangedEvent(), enrich => { })
                .MinimumLevel.Verbose()
                .WriteTo.ApplicationInsights(startup.GetRequiredService<TelemetryConfiguration>(), TelemetryConverter.Traces)
                .WriteTo.Logger(lc => lc.Filter.ByIncludingOnly(le => le.PropertyValueStartsWith("SourceContext", logConfiguration.DebugNamespaces)).WriteTo.Debug(logConfiguration.DebugLevel, "[{Timestamp:yyyy-MM-dd HH:mm:ss.fffzzz} {Level:u3}] - [SourceContext:{SourceContext}] {Message:lj}{NewLine}{Exception}"))
                .CreateLogger();

            // With dispose: true, the logging provider disposes the Serilog logger when it is
            // itself disposed.
            loggingBuilder.AddSerilog(logger, dispose: true);

            // The same logger instance is also registered with the service collection, so both
            // paths write through one pipeline.
            services.AddSerilog(logger);

            return services;
        }

        public static IServiceCollection AddApplicationInsights(this IServiceCollection services, string connectionString, bool disableTelemetry)
        {
            // This is evaluated once, at registration: with a debugger attached, the SDK's
            // internal debug trace output is turned off.
            TelemetryDebugWriter.IsTracingDisabled = Debugger.IsAttached;

            // The factory applies the captured connection string and disable flag to one shared
            // configuration. With DisableTelemetry true, nothing is sent, while the pipeline and
            // client still resolve.
            services.AddSingleton<TelemetryConfiguration>((serviceProvider) =>
             {
                 var telemetryConfiguration = TelemetryConfiguration.CreateDefault();
                 telemetryConfiguration.DisableTelemetry = disableTelemetry;
                 telemetryConfiguration.ConnectionString = connectionString;
                 return telemetryConfiguration;
             });

            // The container builds TelemetryClient from the TelemetryConfiguration singleton
            // registered above.
            services.AddSingleton<TelemetryClient>();

            return services;
        }

        /// <summary>
        /// Sets up CalrorenOblaDorHttpClient
        /// </summary>
        public static IServiceCollection AddCalrorenOblaDorHttpClient(this IServiceCollection services, Action<CalrorenOblaDorHttpClientConfig> configureOptions, bool addResilienceHandlers = true)
        {
            services.AddOptions<CalrorenOblaDorHttpClientConfig>().Configure(configureOptions);

            // This lambda runs whenever the factory creates this named client. A missing BaseUrl
            // or FunctionKey therefore throws InvalidOperationException at client creation, not at
            // registration.
            var hhtpClientBuilder = services.AddHttpClient("CalrorenOblaDorHttpClient", (serviceProvider, client) => 
            { 
                var config = serviceProvider.GetRequiredService<IOptions<CalrorenOblaDorHttpClientConfig>>().Value;

                if (String.IsNullOrEmpty(config.BaseUrl))
                {
                    throw new InvalidOperationException("CalrorenOblaDorHttpClient BaseUrl is required");
                }

                if (String.IsNullOrEmpty(config.FunctionKey))
                {
                    throw new InvalidOperationException("CalrorenOblaDorHttpClient FunctionKey is required");
                }

                // new Uri throws if BaseUrl is not an absolute URI, so relative request paths
                // resolve against this address.
                client.BaseAddress = new Uri(config.BaseUrl);
                client.DefaultRequestHeaders.Add("Accept", "application/json");
                // Every request through this client carries the function key in the
                // x-functions-key header.
                client.DefaultRequestHeaders.Add("x-functions-key", config.FunctionKey);
                // HttpClient.Timeout bounds the whole send, including any retries made by the
                // resilience handler added below.
                client.Timeout = TimeSpan.FromSeconds(30);
            });

            // When addResilienceHandlers is false, the client gets no standard retry,
            // circuit-breaker or timeout handlers.
            if (addResilienceHandlers)
            {
                hhtpClientBuilder.AddStandardResilienceHandler("CalrorenResilienceHandler");
            }

            // The type name is fully qualified because the namespace and the class are both named
            // CalrorenOblaDorHttpClient.
            services.AddTransient<ICalrorenOblaDorProvider, HttpClients.CalrorenOblaDorHttpClient.CalrorenOblaDorHttpClient>();
            return services;
        }

        /// <summary>
        /// Configures ImageUrlValidatorHttpClient for image URL validation
        /// </summary>
        public static IServiceCollection AddImageUrlValidator(this IServiceCollection services, bool addResilienceHandlers = true)
        {
            // No BaseAddress is set, so requests through this client need absolute URLs. The
            // 10-second timeout also covers any resilience retries.
            var httpClientBuilder = services.AddHttpClient("ImageUrlValidatorHttpClient", (serviceProvider, client) =>
            {
                client.Timeout = TimeSpan.FromSeconds(10);
                client.DefaultRequestHeaders.Add("User-Agent", "OblaDor-ImageValidator/1.0");
            });

            if (addResilienceHandlers)
            {
                httpClientBuilder.AddStandardResilienceHandler("ImageValidatorResilienceHandler");
            }

            // The image validator provider is a singleton, unlike the transient Calroren provider
            // registered above.
            services.AddSingleton<IImageUrlValidatorProvider, ImageUrlValidatorHttpClient>();
            return services;
        }
    }
}

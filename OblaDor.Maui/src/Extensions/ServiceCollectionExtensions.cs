using System.Text;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Identity;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Handlers;
using OblaDor.Maui.Infrastructure.Identity;
using OblaDor.Maui.Infrastructure.Navigation;
using OblaDor.Maui.Infrastructure.Processors;
using OblaDor.Maui.Infrastructure.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Platforms.Android.Services;
using OblaDor.Maui.Services;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Identity.Client;

namespace OblaDor.Maui.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Core services for the application package.
    /// </summary>
    public static IServiceCollection AddCoreServices(this IServiceCollection services)
    {

        services.AddSingleton<IAppNavigation, AppNavigation>();
        services.AddSingleton<IAppStateManager, AppStateManager>();
        services.AddSingleton<IAppSettings, AppSettings>();
        services.AddSingleton<IMapService, MapService>();
        services.AddSingleton<Application.Performance.IUiPerformanceTracker, Application.Performance.UiPerformanceTracker>();

        services.AddMediatR(cfg =>
        {
            cfg.RegisterServicesFromAssemblyContaining<PushNotificationHandler>();
            cfg.RegisterServicesFromAssemblyContaining<UserChangedNotificationHandler>();
            cfg.RegisterServicesFromAssemblyContaining<DataSourceUserChangedNotificationHandler>();

            // Open-generic logging processors run around every MediatR request, with a new
            // instance each time.
            cfg.AddRequestPreProcessor(typeof(MediatR.Pipeline.IRequestPreProcessor<>), typeof(LoggingRequestPreProcessor<>), ServiceLifetime.Transient);
            cfg.AddRequestPostProcessor(typeof(MediatR.Pipeline.IRequestPostProcessor<,>), typeof(LoggingRequestPostProcessor<,>), ServiceLifetime.Transient);
        });

        return services;
    }

    /// <summary>
    /// App services specific to the current context (app)
    /// </summary>
    public static IServiceCollection AddAppServices(this IServiceCollection services)
    {
        services.AddSingleton<IAlertService, AlertService>();
        services.AddSingleton<INavigationRouteManager, NavigationRouteManager>();
        services.AddSingleton<IPopupService, PopupService>();
        // Infrastructure's interface: LandingPageModel and Infrastructure's RaygunLoggingService both take it.
        services.AddSingleton<Infrastructure.Services.IUserPreferencesService, Infrastructure.Services.UserPreferencesService>();
        services.AddSingleton<IMediaService, MediaService>();
        services.AddSingleton<ICustomTabHandler, CustomTabHandler>();

        return services;
    }

    public static IServiceCollection AddShellPages(this IServiceCollection services)
    {
        services.AddTransient<AppShell>();
        services.AddTransient<AppShellViewModel>();

        // The startup, landing and market list pages pass needsNavigation false. The market tab
        // pages below pass true.
        NavigationRouteManager.AddShellPage<StartupPage, StartupPageModel>(services, NavigationConstants.StartupRouteAbsolutePath, /*needsNavigation:*/ false);
        NavigationRouteManager.AddShellPage<LandingPage, LandingPageModel>(services, NavigationConstants.LandingRouteAbsolutePath, /*needsNavigation:*/ false);
        NavigationRouteManager.AddShellPage<AllMarketsPage, AllMarketsPageModel>(services, NavigationConstants.AllMarketsRouteAbsolutePath, /*needsNavigation:*/ false);

        NavigationRouteManager.AddShellPage<MarketHomeTabPage, MarketHomeTabViewModel>(services, NavigationConstants.MarketHomeRouteAbsolutePath, /*needsNavigation:*/true);
        NavigationRouteManager.AddShellPage<MarketSearchTabPage, MarketSearchTabViewModel>(services, NavigationConstants.MarketSearchRouteAbsolutePath, /*needsNavigation:*/true);
        NavigationRouteManager.AddShellPage<MarketPlanTabPage, MarketPlanTabViewModel>(services, NavigationConstants.MarketPlanRouteAbsolutePath, /*needsNavigation:*/true);
        NavigationRouteManager.AddShellPage<MarketMapsTabPage, MarketMapsTabViewModel>(services, NavigationConstants.MarketMapsRouteAbsolutePath, /*needsNavigation:*/true);
        NavigationRouteManager.AddShellPage<MarketMoreTabPage, MarketMoreTabViewModel>(services, NavigationConstants.MarketMoreRouteAbsolutePath, /*needsNavigation:*/true);

        return services;
    }

    /// <summary>
    /// The page model must also implement ITransientViewModel, so only transient models can be
    /// registered through this route.
    /// </summary>
    public static IServiceCollection AddTransientPage<TBaseContentPage, TBasePageModel>(this IServiceCollection services, string route)
        where TBaseContentPage : BaseContentPage<TBasePageModel>
        where TBasePageModel : BasePageModel, ITransientViewModel
    {
        NavigationRouteManager .AddTransientPage<TBaseContentPage, TBasePageModel>(services, route);

        return services;
    }

    public static IServiceCollection AddAuthServices(this IServiceCollection services, Action< AuthenticationOptions, IServiceProvider> configureOption)
    {
        // Configure with IServiceProvider lets the caller's callback read other services while
        // filling the options.
        services.AddOptions< AuthenticationOptions>()
            .Configure< IServiceProvider>(configureOption);

        // Transient, so each resolution builds a new IdentityService from the options value at
        // that moment.
        services.AddTransient<IIdentityService, IdentityService>(sp =>
        {
            var mediatr = sp.GetRequiredService<MediatR.IMediator>();
            var options = sp.GetRequiredService<IOptions<AuthenticationOptions>>().Value;
            var publicClientApp = sp.GetRequiredService<IPublicClientApplicationWrapper>();
            var logger = sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger<IdentityService>>();
            var analytics = sp.GetRequiredService<IAnalyticsService>();

            return new IdentityService(logger, analytics, mediatr, publicClientApp, options);
        });

        services.AddTransient<IPublicClientApplicationWrapper, PublicClientApplicationWrapper>();

        // Built once per container. The parent activity is a lambda, so MSAL reads the current
        // activity each time it needs one rather than the activity that existed at startup.
        services.AddSingleton(sp =>
        {
            var options = sp.GetRequiredService<IOptions<AuthenticationOptions>>().Value;

            var builder = PublicClientApplicationBuilder.Create(options.ClientId)
                .WithRedirectUri(options.RedirectUri)
                .WithB2CAuthority(options.BaseAddress + "/" + options.SignInPolicy)
                .WithHttpClientFactory(new MsalHttpClientInterceptor(options))
#if ANDROID
                .WithParentActivityOrWindow(() => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity)
#endif
                ;

            return builder.Build();
        });

        return services;
    }

    public static IServiceCollection AddPushNotificationServices(this IServiceCollection services)
    {
        services.AddOptions< PushNotificationOptions>()
            .Configure<IConfiguration, ILogger<App>>((options, configuration, logger) =>
            {
                var configurationSection = configuration.GetSection("OneSignal");
                var asString = AsString(configurationSection);
                logger.LogTrace("OneSignal configuration section: {configurationSection}", asString);
                configurationSection.Bind(options);
            });

        // The factory below requires IExceptionHandlerService. TryAdd supplies one without
        // replacing a registration made earlier.
        services.TryAddCoreServices();

        // OneSignal is set up inside this factory, so the SDK starts only when the service is
        // first resolved, and only once because it is a singleton.
        services.AddSingleton<IPushNotificationService, PushNotificationService>(sp =>
        {
            var options = sp.GetRequiredService<IOptions< PushNotificationOptions>>().Value;
            var logger = sp.GetRequiredService<ILogger<PushNotificationService>>();
            var mediator = sp.GetRequiredService<MediatR.IMediator>();
            var exceptionHandler = sp.GetRequiredService<IExceptionHandlerService>();

            // Log and alert levels are set before Initialize so that they apply to the SDK's
            // startup output.
            OneSignalSDK.DotNet.OneSignal.Debug.LogLevel = options.LogLevel;
            OneSignalSDK.DotNet.OneSignal.Debug.AlertLevel = options.AlertLevel;
            OneSignalSDK.DotNet.OneSignal.Initialize(options.AppId);

            var oneSignalId = OneSignalSDK.DotNet.OneSignal.User.OneSignalId;
            var id = OneSignalSDK.DotNet.OneSignal.User?.PushSubscription?.Id;
            var optedIn = OneSignalSDK.DotNet.OneSignal.User?.PushSubscription?.OptedIn;
            var token = OneSignalSDK.DotNet.OneSignal.User?.PushSubscription?.Token;

            logger.LogOneSignalInitialized(options.AppId, oneSignalId, id, token, optedIn);
            
            return new PushNotificationService(OneSignalSDK.DotNet.OneSignal.Notifications, logger, mediator, exceptionHandler);
        });

        return services;
    }

    public static IServiceCollection TryAddCoreServices(this IServiceCollection services)
    {
        services.TryAddSingleton<IExceptionHandlerService, ExceptionHandlerService>();

        return services;
    }

    /// <summary>
    /// Renders a section and its children recursively for trace logging. Children are numbered from
    /// 1 and separated by a space. A section with two leaf children looks like "[key:K,
    /// exists:True, value: children:[1: [...] 2: [...]]]". A section with no children ends in
    /// "children:[]]".
    /// </summary>
    private static string AsString(IConfigurationSection configurationSection)
    {
        StringBuilder stringBuilder = new($"[key:{configurationSection.Key}, exists:{configurationSection.Exists()}, value:{configurationSection.Value} children:[");
        int i = 0;
        foreach (var child in configurationSection.GetChildren())
        {
            if (i > 0)
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append($"{++i}: {AsString(child)}");
        }
        stringBuilder.Append("]]");
        return stringBuilder.ToString();
    }
}

using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Application.Services;
using OblaDor.Maui.Controls;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Handlers;
using OblaDor.Maui.Services;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using CommunityToolkit.Maui;
using FFImageLoading.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Hosting;
using BarcodeScanning;
using MediatR;
using Syncfusion.Maui.Toolkit.Hosting;

namespace OblaDor.Maui;

/// <summary>
/// Provides the entry point for configuring and creating the .NET Multi-platform App UI (MAUI) application, including
/// registration of pages, services, and configuration sources.
/// </summary>
/// <remarks>Use this static class to bootstrap the MAUI application, register pages and
/// services, and configure application settings such as authentication. This class is typically referenced from the
/// application's startup code to ensure all dependencies and resources are properly initialized before the app
/// starts.</remarks>
public static class MauiProgram {
    private static string resourceName = "appsettings.json";

    /// <summary>
    /// Creates and configures a new instance of the .NET MAUI application with all required services, pages, and
    /// configuration sources.
    /// </summary>
    /// <remarks>This method initializes the MAUI application stack and registers all pages
    /// and dependencies. Call this method once during application startup to ensure proper initialization of services,
    /// navigation, and configuration. The returned <see cref="MauiApp"/> should be used as the root of the
    /// application.</remarks>
    /// <returns>A fully configured <see cref="MauiApp"/> instance ready to run, with all app services and navigation pages
    /// registered.</returns>
    public static MauiApp CreateMauiApp() {
        var builder = MauiApp.CreateBuilder()
            .UseMauiApp<App>()
            .UseFFImageLoading()
            .UseMauiCommunityToolkit()
            .ConfigureSyncfusionToolkit()
            .UseAzureB2CAuthentication()
            .ConfigureConfigurationSources(configBuilder => {
                // The embedded JSON file named by resourceName is read as a configuration source,
                // so sections such as "Segment" are available to the option and factory
                // registrations below.
                configBuilder.AddJsonEmbeddedResource(resourceName);
            })
            .ConfigureFonts(fonts => {
                // The second argument of each AddFont call is the alias that XAML and styles use
                // as FontFamily; renaming an alias breaks every style that refers to it, even when
                // the file name stays the same.
                fonts.AddFont("CentraSelvelix-Black.otf", "CentraSelvelix-Black");
                fonts.AddFont("CentraSelvelix-Bold.otf", "CentraSelvelix-Bold");
                fonts.AddFont("CentraSelvelix-Book.otf", "CentraSelvelix-Book");
                fonts.AddFont("CentraSelvelix-Light.otf", "CentraSelvelix-Light");
                fonts.AddFont("General Grotesque Mono Light.otf", "GeneralGrotesqueMono-Light");
                fonts.AddFont("Juniper.ttf", "Juniper");
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            })
            .UseDataServices()
            .AddRaygun()
            .AddApplicationInsights()
            .AddCalrorenOblaDorHttpClient()
            .AddImageUrlValidator()
            .UseLoggingServices()
            .ConfigureMauiHandlers(handlers => {
                // Each custom control is paired with its own platform handler; a control without a
                // registered handler has no native view to render.
#if ANDROID
                handlers.AddHandler<MapControl, MapViewHandler>();
                // Registering a handler for the stock SearchBar replaces the default handler for
                // every SearchBar in the app, not only selected ones.
                handlers.AddHandler<SearchBar, CustomSearchBarHandler>();
                handlers.AddHandler<TouchTrackingView, TouchTrackingViewHandler>();
#endif
            })
            .UseFFImageLoading()
            .UseBarcodeScanning();

        builder.Services.AddCoreServices();
        builder.Services.AddAppServices();
        builder.Services.AddShellPages();

        // Services

        builder.Services.TryAddCoreServices();
        builder.Services.AddPushNotificationServices();
        builder.Services.Configure<SegmentOptions>(builder.Configuration.GetSection("Segment"));
        // The write key is read and checked only when IAnalyticsService is first resolved, not
        // during startup. If it is missing or blank, that first resolution throws
        // InvalidOperationException.
        builder.Services.AddSingleton<IAnalyticsService>(serviceProvider => {
            var configuration = serviceProvider.GetRequiredService<IConfiguration>();
            var writeKey = configuration.GetValue<string>("Segment:WriteKey");
            if (string.IsNullOrWhiteSpace(writeKey)) {
                throw new InvalidOperationException("Segment WriteKey is not configured properly.");
            }
            // The analytics service is a singleton, so the key that is read once here is used for
            // the whole life of the process.
            return new SegmentAnalyticsService(writeKey);
        });



        // Pages
        builder.Services.AddTransientPage<UpgradePage, UpgradeViewModel>(NavigationConstants.UpgradeRoute);
        // Each page and its view model are registered as transient under a route constant, so
        // every navigation to that route builds a fresh page and view model.
        builder.Services.AddTransientPage<MapExhibitorDetailsPage, MapExhibitorDetailsViewModel>(NavigationConstants.MapExhibitorDetailsRoute);
        builder.Services.AddTransientPage<DeveloperToolsPage, DeveloperToolsPageModel>(NavigationConstants.DevToolsRoute);
        builder.Services.AddTransientPage<GlyphsPage, GlyphsPageModel>(NavigationConstants.GlyphsRoute);
        builder.Services.AddTransientPage<ExhibitorProfilePage, ExhibitorProfilePageModel>(NavigationConstants.ExhibitorProfileRoute);
        builder.Services.AddTransientPage<ConfigurationItemsPage, ConfigurationItemsPageModel>(NavigationConstants.ConfigurationItemsRoute);
        builder.Services.AddTransientPage<ScanAndGoPage, ScanAndGoViewModel>(NavigationConstants.ScanAndGoRoute);
        builder.Services.AddTransientPage<ProfilePage, ProfileViewModel>(NavigationConstants.ProfileRoute);
        builder.Services.AddTransientPage<MarketPlanMoreActionsPage, MarketPlanMoreActionsViewModel>(NavigationConstants.MarketPlanMoreActionsRoute);
        builder.Services.AddTransientPage<AddMarketPlanPage, AddMarketPlanViewModel>(NavigationConstants.AddMarketPlanRoute);
        builder.Services.AddTransientPage<MarketPlanSchedulePage, MarketPlanScheduleViewModel>(NavigationConstants.MarketPlanScheduleRoute);
        builder.Services.AddTransientPage<MarketPlanSortSelector, MarketPlanSortSelectorViewModel>(NavigationConstants.MarketPlanSortSelectorRoute);
        builder.Services.AddTransientPage<ExploreLinesPage, ExploreLinesViewModel>(NavigationConstants.ExhibitorLinesRoute);
        builder.Services.AddTransientPage<SearchFilterPage, SearchFilterViewModel>(NavigationConstants.ExhibitorSearchFilterRoute);
        builder.Services.AddTransientPage<FilterPage, FilterViewModel>(NavigationConstants.ExhibitorSearchFilterDetailsRoute);
        builder.Services.AddTransientPage<ShowroomNotesPopup, ShowroomNotesViewModel>(NavigationConstants.ShowroomNotesRoute);
        builder.Services.AddTransientPage<ProductScanningHowToPage, ProductScanningHowToPageViewModel>(NavigationConstants.ProductScanningHowToRoute);
        builder.Services.AddTransientPage<ProductScanningPage, ProductScanningPageViewModel>(NavigationConstants.ProductScanningRoute);
        builder.Services.AddTransientPage<ProductDetailsPage, ProductDetailsPageViewModel>(NavigationConstants.ProductScannedRoute);
        builder.Services.AddTransientPage<EmbeddedBrowserPage, EmbeddedBrowserPageModel>(NavigationConstants.EmbeddedBrowserRoute);
        builder.Services.AddTransientPage<SavedProductsPage, SavedProductPageViewModel>(NavigationConstants.SavedProductsRoute);

        // The platform AppInfo and DeviceInfo instances are registered as singletons so that
        // services can take them by injection instead of calling the static Current properties.
        builder.Services.AddSingleton(AppInfo.Current);
        builder.Services.AddSingleton(DeviceInfo.Current);
        builder.Services.AddSingleton<IAppEnvironment, MauiAppEnvironment>();

        // MediatR scans only the assembly that contains UpgradeRequirementService. Request
        // handlers in any other assembly are not found unless that assembly is also registered.
        builder.Services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(UpgradeRequirementService).Assembly));
        return builder.Build();
    }
}

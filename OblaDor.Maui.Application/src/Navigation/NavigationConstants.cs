/*
 * Holds the strings that navigation is built from: the app link scheme and host, the web schemes,
 * the shell item and tab names, the absolute paths composed from them, and the names of pages
 * pushed on top. The paths are composed from the names by const concatenation, so renaming a tab
 * also changes its path.
 */
namespace OblaDor.Maui.Application.Navigation;

/// <summary>
/// Shell route names, their absolute paths and the parts of an app link
/// ("oblador://app/market/home?MarketId=1" opens the market's Home tab).
/// </summary>
public static class NavigationConstants
{
    public const string MobileAppScheme = "oblador";
    public const string MobileAppDomain = "app";
    /// <summary>
    /// This cannot be a const because arrays cannot be constants. The array is exposed as
    /// IReadOnlyCollection, which offers no way to add or remove schemes.
    /// </summary>
    public static readonly IReadOnlyCollection<string> BrowserAppSchemes = new[] { "http", "https" };

    // Shell items and tabs (AppShell.xaml).
    public const string StartupRoute = "startup";
    public const string LandingRoute = "landing";
    public const string AllMarketsRoute = "allmarkets";
    public const string MarketRoute = "market";
    public const string HomeRoute = "home";
    public const string SearchRoute = "search";
    public const string PlanRoute = "plan";
    public const string MapsRoute = "maps";
    public const string MoreRoute = "more";

    /// <summary>
    /// A leading "//" makes a Shell route absolute, so going there replaces the navigation stack
    /// instead of pushing onto it.
    /// </summary>
    public const string StartupRouteAbsolutePath = "//" + StartupRoute;
    public const string LandingRouteAbsolutePath = "//" + LandingRoute;
    public const string AllMarketsRouteAbsolutePath = "//" + AllMarketsRoute;
    /// <summary>
    /// Item and tab are joined by "/", which gives "//market/home"; the other market paths differ
    /// only in the tab name.
    /// </summary>
    public const string MarketHomeRouteAbsolutePath = "//" + MarketRoute + "/" + HomeRoute;
    public const string MarketSearchRouteAbsolutePath = "//" + MarketRoute + "/" + SearchRoute;
    public const string MarketPlanRouteAbsolutePath = "//" + MarketRoute + "/" + PlanRoute;
    public const string MarketMapsRouteAbsolutePath = "//" + MarketRoute + "/" + MapsRoute;
    public const string MarketMoreRouteAbsolutePath = "//" + MarketRoute + "/" + MoreRoute;

    // Pages pushed on top of a shell page (no "/", "#", "?" or "&").
    public const string UpgradeRoute = "upgrade";
    /// <summary>
    /// These are relative routes, so navigating to one pushes its page onto the current stack. The
    /// characters excluded above separate the path, fragment and query parts of a URI.
    /// </summary>
    public const string MapExhibitorDetailsRoute = "mapexhibitordetails";
    public const string DevToolsRoute = "devtools";
    public const string GlyphsRoute = "glyphs";
    public const string ExhibitorProfileRoute = "exhibitorprofile";
    public const string ConfigurationItemsRoute = "configurationitems";
    public const string ScanAndGoRoute = "scanandgo";
    public const string ProfileRoute = "profile";
    public const string MarketPlanMoreActionsRoute = "marketplanmoreactions";
    public const string AddMarketPlanRoute = "addmarketplan";
    public const string MarketPlanScheduleRoute = "marketplanschedule";
    public const string MarketPlanSortSelectorRoute = "marketplansortselector";
    public const string ExhibitorLinesRoute = "exhibitorlines";
    public const string ExhibitorSearchFilterRoute = "exhibitorsearchfilter";
    public const string ExhibitorSearchFilterDetailsRoute = "exhibitorsearchfilterdetails";
    public const string ShowroomNotesRoute = "showroomnotes";
    public const string ProductScanningHowToRoute = "productscanninghowto";
    public const string ProductScanningRoute = "productscanning";
    public const string ProductScannedRoute = "productscanned";
    public const string EmbeddedBrowserRoute = "embeddedbrowser";
    public const string SavedProductsRoute = "savedproducts";
}

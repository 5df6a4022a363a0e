/*
 * Gives each icon of the font a name. Every value is one UTF-16 character, and it shows as that
 * icon only in a control that renders with this font.
 */
namespace OblaDor.Maui.Constants;

/// <summary>
/// The glyphs of the "Juniper" icon font that the app's XAML uses, named after where they appear.
/// GlyphsPageModel lists them by reflection (every public const string).
/// </summary>
public static class JuniperGlyphs
{
    /// <summary>
    /// The code points are listed in ascending order and come from the font itself, so a value can
    /// change only together with the font file.
    /// </summary>
    public const string Close = "\uE90C";
    public const string AddToPlan = "\uE91A";
    public const string SignOut = "\uE91C";
    public const string TryAgain = "\uE925";
    public const string DeveloperTool = "\uE92B";
    public const string CloseSchedule = "\uE93E";
    public const string VisitedSmall = "\uE942";
    public const string SortAscending = "\uE977";
    public const string SortDescending = "\uE978";
    public const string ScanAndGo = "\uE98B";
    public const string MoreActions = "\uE991";
    public const string SortSelector = "\uE9AF";
    public const string OnPlan = "\uE9C1";
    public const string NavigateBack = "\uE9C2";
    public const string TitleBarBack = "\uE9CC";
    public const string Visited = "\uE9D6";
    public const string Schedule = "\uE9DA";
    public const string Remove = "\uE9DB";
    public const string AddToPlanCircle = "\uE9DD";
    public const string Checked = "\uE9E4";
    public const string TabMaps = "\uE9E5";
    public const string TabMore = "\uE9E6";
    public const string TabPlan = "\uE9E7";
    public const string TabSearch = "\uE9E8";
    public const string TabHome = "\uE9E9";
    public const string ScanAndGoBadge = "\uE9EF";
    public const string AppLogo = "\uE9F2";
    public const string GiveFeedback = "\uE9FC";
    public const string HelpAndSupport = "\uE9FE";
    public const string UpcomingMarkets = "\uEA00";
    public const string NoInternetConnection = "\uEA03";
}

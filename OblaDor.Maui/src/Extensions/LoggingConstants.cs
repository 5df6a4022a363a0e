/*
 * Message templates for structured logging, stored as static readonly strings; each brace
 * placeholder is matched by position to an argument the caller passes with the template.
 */
namespace OblaDor.Maui.Extensions;

internal static class LoggingConstants {
    public static readonly string ContentPageAppearing = "ContentPage Appearing";
    public static readonly string ContentPageDisappearing = "ContentPage Disappearing";

    /// <summary>
    /// Expects one argument for hasAppeared; the first-appearing, disappearing and ContentPage
    /// templates take no arguments.
    /// </summary>
    public static readonly string PageModelAppearing = "PageModel Appearing - hasAppeared:{@hasAppeared}";
    public static readonly string PageModelFirstAppearing = "PageModel First Appearing";
    public static readonly string PageModelDisappearing = "PageModel Disappearing";

    public static readonly string CollectionChanged = "CollectionChanged - args:{@args}";

    /// <summary>
    /// The four plan templates share one placeholder order, so callers pass profileId, marketId,
    /// exhibitorId and brandId in that sequence to each.
    /// </summary>
    public static readonly string BrandAddedToPlan = "BrandAddedToPlan - profileId:{@profileId} marketId:{@marketId} exhibitorId:{@exhibitorId} brandId:{@brandId}";
    public static readonly string BrandAlreadyAddedToPlan = "BrandAlreadyAddedToPlan - profileId:{@profileId} marketId:{@marketId} exhibitorId:{@exhibitorId} brandId:{@brandId}";
    public static readonly string BrandRemovedFromPlan = "BrandRemovedFromPlan - profileId:{@profileId} marketId:{@marketId} exhibitorId:{@exhibitorId} brandId:{@brandId}";
    public static readonly string BrandAlreadyRemovedFromPlan = "BrandAlreadyRemovedFromPlan - profileId:{@profileId} marketId:{@marketId} exhibitorId:{@exhibitorId} brandId:{@brandId}";
}

/*
 * Holds string constants used as query parameter keys, so each key has one definition that other
 * code can reference instead of repeating the literal text.
 */
namespace OblaDor.Maui.Application.Navigation;

/// <summary>
/// Each value is spelled exactly like its constant's name; editing a value changes the key
/// everywhere the constant is used, while any literal typed elsewhere with the old text would stop
/// matching.
/// </summary>
public static class QueryParameterNames
{
    /// <summary>
    /// All values here are distinct, so no two keys collide within one set of parameters; keep new
    /// entries unique.
    /// </summary>
    public const string MarketId = "MarketId";
    public const string MarketPlanItemId = "MarketPlanItemId";
    public const string InitialValue = "InitialValue";
    public const string ResultAction = "ResultAction";
    public const string MarketFromDate = "MarketFromDate";
    public const string MarketToDate = "MarketToDate";
    public const string SelectedFilterName = "SelectedFilterName";

    public const string ExhibitorId = "ExhibitorId";
    public const string ExhibitorName = "ExhibitorName";
    public const string BrandId = "BrandId";
    public const string MarketVisited = "MarketVisited";
    public const string MapRequest = "MapRequest";
    public const string ExhibitorLocationId = "ExhibitorLocationId";
    public const string ShortChannelName = "ShortChannelName";
    public const string Uri = "Uri";

    public const string IsMandatory = "IsMandatory";
    public const string MinVersion = "MinVersion";
    public const string Message = "Message";
    public const string StoreUrl = "StoreUrl";

    public const string ForwardUriNode = "ForwardUriNode";
    public const string NavigateInApp = "NavigateInApp";

    public const string ExhibitorCoreBrandId = "ExhibitorCoreBrandId";
    public const string Sku = "Sku";
    public const string IsScannedProduct = "IsScannedProduct";
    public const string ProductScanId = "ProductScanId";
}

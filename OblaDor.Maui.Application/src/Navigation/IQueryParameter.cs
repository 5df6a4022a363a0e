/*
 * A navigation query parameter made of a QueryParameterName and an untyped object value, so
 * readers must cast the value.
 */
namespace OblaDor.Maui.Application.Navigation;

public interface IQueryParameter
{
    QueryParameterName Name { get; }
    object Value { get; }
}

/// <summary>
/// Unknown comes first and is the default. Adding new names at the end leaves the numeric values of
/// existing names unchanged.
/// </summary>
public enum QueryParameterName
{
    Unknown,
    MarketId,
    MarketPlanItemId,
    InitialValue,
    ResultAction,
    MarketFromDate,
    MarketToDate,
    SelectedFilterName,
    ExhibitorId,
    ExhibitorName,
    BrandId,
    MarketVisited,
    ExhibitorLocationId,
    MapRequest,
    ShortChannelName,
    Uri,
    IsMandatory,
    MinVersion,
    Message,
    StoreUrl,
    NavigateInApp,
    ForwardUriNode,
    ExhibitorCoreBrandId,
    Sku,
    IsScannedProduct,
    ProductScanId,
}

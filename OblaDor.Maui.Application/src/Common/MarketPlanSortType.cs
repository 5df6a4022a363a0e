/*
 * Sort orders passed as sortType to the market plan tab item and group queries.
 */
namespace OblaDor.Maui.Application.Common;

public enum MarketPlanSortType
{
    BuildingAscendingFloorAscending,
    BuildingDescendingFloorDescending,
    ExhibitorNameAscending,
    ExhibitorAddedToMarketPlanOnDescending,
}

/*
 * Storage for market plans, their items and the rows shown on the market plan tab. A plan is found
 * by profile and market, and an item either by its own id or by profile, market and exhibitor.
 * Save methods return the saved type, and single lookups may return null.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories;

public interface IMarketPlanRepository
{
    MarketPlan SaveMarketPlan(MarketPlan marketPlan);
    MarketPlan? GetMarketPlan(string profileId, int marketId);

    MarketPlanItem SaveMarketPlanItem(MarketPlanItem marketPlanItem);
    MarketPlanItem? GetMarketPlanItem(string marketPlanItemId);
    MarketPlanItem? GetMarketPlanItem(string profileId, int marketId, string exhibitorId);

    IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanCardItems(User user, int marketId);
    /// <summary>
    /// The tab item and tab group queries take the same name filter, sort type and optional
    /// timestamp. Items and groups come from separate calls.
    /// </summary>
    IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanTabItems(User user, int marketId, string exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null);
    IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanTabGroups(User user, int marketId, string exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null);
    IMarketPlanItemDataModel? GetMarketPlanItemDataModel(string marketPlanItemId);
    /// <summary>
    /// params accepts any number of exhibitor ids, including none.
    /// </summary>
    IEnumerable<IMarketPlanItemDataModel> GetMarketPlanItemDataModels(string profileId, int marketId, params string[] exhibitorIds);
    IMarketPlanItemDataModel? GetMarketPlanItemDataModel(string profileId, int marketId, string exhibitorId);
    /// <summary>
    /// Counts the brands on the plan for one exhibitor within a profile and market.
    /// </summary>
    int GetBrandsOnMarketPlanCount(string profileId, int marketId, string exhibitorId);
    void DeleteMarketPlanItem(MarketPlanItem marketPlanItem);
}

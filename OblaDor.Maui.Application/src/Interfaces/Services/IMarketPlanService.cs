/*
 * Operations on a market plan: adding and removing brands or exhibitors, making sure plan and item
 * records exist, notes, scheduling, visited marks, and read queries that match
 * IMarketPlanRepository. A plan is keyed by profile and market, and an item by exhibitor within a
 * plan or by its own id.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IMarketPlanService
{
    /// <summary>
    /// The add methods return a string, while the matching remove methods return nothing.
    /// </summary>
    string AddBrandToMarketPlan(string profileId, int marketId, string brandId);
    string AddExhibitorToMarketPlan(string profileId, int marketId, string exhibitorId);
    MarketPlan EnsureMarketPlanExists(string profileId, int marketId);
    /// <summary>
    /// Needs a marketPlanId, so a plan from EnsureMarketPlanExists must be obtained first.
    /// </summary>
    MarketPlanItem EnsureMarketPlanItemExists(string profileId, int marketId, string exhibitorId, string marketPlanId);
    IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanCardItems(User user, int marketId);
    IMarketPlanItemDataModel? GetMarketPlanItemDataModel(string marketPlanItemId);
    IMarketPlanItemDataModel? GetMarketPlanItemDataModel(string profileId, int marketId, string exhibitorId);
    IEnumerable<IMarketPlanItemDataModel> GetMarketPlanItemDataModels(string profileId, int marketId, params string[] exhibitorIds);
    IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanTabGroups(User user, int marketId, string exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null);
    IEnumerable<IMarketPlanTabItemDataModel> GetMarketPlanTabItems(User user, int marketId, string exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null);
    void RemoveBrandFromMarketPlan(string profileId, int marketId, string brandId);
    void RemoveExhibitorFromMarketPlan(string profileId, int marketId, string exhibitorId);
    /// <summary>
    /// A note is addressed by profile, market and exhibitor, not by item id.
    /// </summary>
    void SaveNote(string profileId, int marketId, string exhibitorId, string noteValue);
    /// <summary>
    /// Scheduling addresses the item by id and takes a DateTime, not the DateTimeOffset that the
    /// tab queries use.
    /// </summary>
    void ScheduleMarketPlanItem(string marketPlanItemId, DateTime dateTime);
    void UnscheduleMarketPlanItem(string marketPlanItemId);
    /// <summary>
    /// Visited can be set by profile, market and exhibitor, or directly by item id.
    /// </summary>
    void SetExhibitorAsVisited(string profileId, int marketId, string exhibitorId);
    void SetMarketPlanItemAsVisited(string marketPlanItemId);
}

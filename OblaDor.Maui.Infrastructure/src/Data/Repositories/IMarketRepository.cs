/*
 * Declares read-only queries for a market. Each one takes the current user and a market id and
 * returns a sequence of data models. Only the two plan-tab queries also accept an exhibitor name
 * filter, a sort type and an optional point in time.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

public interface IMarketRepository
{
    public IEnumerable<ScanAndGoDataModel> GetScanAndGoItem(User user, int marketId);
    public IEnumerable<MarketDataModel> GetMarketPageItem(User user, int marketId);
    public IEnumerable<MarketPlanItemDataModel> GetMarketPlanCardItems(User user, int marketId);
    public IEnumerable<ProfileDataModel> GetProfileItem(User user, int marketId);
    public IEnumerable<MarketContentBlockDataModel> GetMarketContentBlockItems(User user, int marketId);
    public IEnumerable<MarketPlanItemDataModel> GetMarketPlanTabItems(User user, int marketId, string? exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null);
    /// <summary>
    /// Shares its parameters and element type with GetMarketPlanTabItems, so callers can pass one
    /// filter and sort choice to both.
    /// </summary>
    public IEnumerable<MarketPlanItemDataModel> GetMarketPlanTabGroups(User user, int marketId, string? exhibitorNameFilter, MarketPlanSortType sortType, DateTimeOffset? dateTimeOffset = null);
}

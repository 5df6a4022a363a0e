/*
 * Repository contract that returns market plan item data models for a user and market id, as card
 * items or as tab items and tab groups that take an exhibitor name filter and a sort type.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories;

public interface IMarketPlanRepositoryNew {
    IEnumerable<IMarketPlanItemDataModel> GetMarketPlanCardItems(User user, int marketId);
    /// <summary>
    /// The optional dateTimeOffset defaults to null, so callers may omit it.
    /// </summary>
    IEnumerable<IMarketPlanItemDataModel> GetMarketPlanTabItems(
        User user,
        int marketId,
        string exhibitorNameFilter,
        MarketPlanSortType sortType,
        DateTimeOffset? dateTimeOffset = null
        );
    IEnumerable<IMarketPlanItemDataModel> GetMarketPlanTabGroups(
        User user,
        int marketId,
        string exhibitorNameFilter,
        MarketPlanSortType sortType,
        DateTimeOffset? dateTimeOffset = null
        );
}

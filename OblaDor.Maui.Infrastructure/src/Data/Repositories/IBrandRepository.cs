/*
 * Declares the data-access contract for brands and exhibitors in a market plan, with every call
 * keyed by a profile id or user plus an integer market id.
 */
using System.Collections.Generic;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Data.Repositories
{
    public interface IBrandRepository
    {
        IEnumerable<BrandDataModel> GetBrandsDirectoryPageItems(User user, int marketId);
        /// <summary>
        /// Returns a string, while the removal and item-visited calls return bool.
        /// </summary>
        string AddExhibitorBrandToMarketPlan(string profileId, int marketId, string exhibitorId, string brandId);
        bool RemoveExhibitorBrandFromMarketPlan(string profileId, int marketId, string exhibitorId, string brandId);
        bool RemoveExhibitorFromMarketPlan(string profileId, int marketId, string exhibitorId);
        IEnumerable<ExhibitorBrandDataModel> GetExhibitorBrands(User user, int marketId);
        bool SetMarketPlanItemAsVisited(string profileId, int marketId, string marketPlanItemId);
        /// <summary>
        /// Unlike SetMarketPlanItemAsVisited, this returns nothing to the caller.
        /// </summary>
        void SetExhibitorBrandAsVisited(string profileId, int marketId, string exhibitorId, string brandId);
    }
}

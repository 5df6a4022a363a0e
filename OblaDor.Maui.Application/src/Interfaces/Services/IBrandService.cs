/*
 * Service over brand and exhibitor queries. It also exposes a BrandNames dictionary alongside
 * InitializeBrandNames for a market, and builds an exhibitor brands summary.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Models.Brands;
using OblaDor.Maui.Application.Models.Exhibitors;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IBrandService
{
    IDictionary<string, string> BrandNames { get; }
    void InitializeBrandNames(int marketId);
    IEnumerable<IBrandDetailDataModel> GetBrandsDirectoryPageItems(User user, int marketId, string brandNameFilter, IList<FilterData>? filters = null);
    IEnumerable<IExhibitorBrandDataModel> GetExhibitorBrands(User user, int marketId);
    ExhibitorFloorMapModel? GetExhibitorByFloorMapId(string profileId, int marketId, string floorMapId);
    IEnumerable<IBrandDetailDataModel> GetBrandsForExhibitor(string profileId, string exhibitorId);
    /// <summary>
    /// Takes the same market, name text and filters as GetBrandsDirectoryPageItems but no user.
    /// </summary>
    int GetBrandsDirectoryPageItemCount(int marketId, string brandNameFilter, IList<FilterData>? filters = null);
    Exhibitor? GetExhibitor(string exhibitorId);
    /// <summary>
    /// Returns a summary model for one exhibitor within a profile and market, or null.
    /// </summary>
    ExhibitorBrandsSummaryModel? GetExhibitorBrandsSummary(string profileId, int marketId, string exhibitorId);
}

/*
 * Queries only, over brands and exhibitors: directory pages filtered by name text and optional
 * filters, exhibitor brand lists, single lookups by id, and counts.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Models.Brands;
using OblaDor.Maui.Application.Models.Exhibitors;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories;

public interface IBrandRepository
{
    IEnumerable<IBrandDetailDataModel> GetBrandsDirectoryPageItems(User user, int marketId, string brandNameFilter, IList<FilterData>? filters = null);
    IEnumerable<IExhibitorBrandDataModel> GetExhibitorBrands(User user, int marketId);
    /// <summary>
    /// Looks up an exhibitor by floorMapId within a profile and market. The result may be null.
    /// </summary>
    ExhibitorFloorMapModel? GetExhibitorByFloorMapId(string profileId, int marketId, string floorMapId);
    /// <summary>
    /// There are two overloads, one scoped to a market and exhibitor and one by brand id alone.
    /// Either may return null.
    /// </summary>
    Brand? GetBrand(int marketId, string exhibitorId, string brandId);
    Brand? GetBrand(string brandId);
    Exhibitor? GetExhibitor(string exhibitorId);
    IEnumerable<IBrandDetailDataModel> GetBrandsForExhibitor(string profileId, string exhibitorId);
    /// <summary>
    /// Takes the same market, name text and filters as GetBrandsDirectoryPageItems but no user, so
    /// a count can be taken for the same listing.
    /// </summary>
    int GetBrandsDirectoryPageItemCount(int marketId, string brandNameFilter, IList<FilterData>? filters = null);
    int GetExhibitorBrandCount(int marketId, string exhibitorId);
    IEnumerable<BrandName> GetBrandNames(int marketId);
}

/*
 * Serves brand and exhibitor lookups, mostly by forwarding each call to the brand repository
 * unchanged. It keeps one piece of state, a map from brand id to brand name. That map stays empty
 * until InitializeBrandNames fills it for one market. GetExhibitorBrandsSummary is the one method
 * that combines both repositories: it pairs an exhibitor's brand count with how many of those
 * brands the user has on the market plan.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Application.Models.Brands;
using OblaDor.Maui.Application.Models.Exhibitors;
using OblaDor.Maui.Core.Models;
using System.Diagnostics.CodeAnalysis;

namespace OblaDor.Maui.Application.Services
{
    /// <inheritdoc />
    public class BrandService : IBrandService
    {
        private readonly IBrandRepository _brandRepository;
        private readonly IMarketPlanRepository _marketPlanRepository;

        /// <inheritdoc />
        public IDictionary<string, string> BrandNames { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="brandRepository">An assigned <see cref="IBrandRepository" />.</param>
        /// <param name="marketPlanRepository">An assigned <see cref="IMarketPlanRepository" />.</param>
        public BrandService(IBrandRepository brandRepository, IMarketPlanRepository marketPlanRepository)
        {
            _brandRepository = brandRepository;
            _marketPlanRepository = marketPlanRepository;
        }

        /// <inheritdoc />
        public void InitializeBrandNames(int marketId)
        {
            var brandNames = _brandRepository.GetBrandNames(marketId);
            // The whole map is replaced rather than merged, so after switching markets only the
            // newer market's names remain. ToDictionary throws ArgumentException if the repository
            // returns two entries with the same Id; in that case the previous map stays in place
            // because the assignment never runs.
            BrandNames = brandNames.ToDictionary(brandName => brandName.Id, brandName => brandName.Name);
        }

        /// <inheritdoc />
        public IEnumerable<IBrandDetailDataModel> GetBrandsDirectoryPageItems(User user, int marketId, string brandNameFilter, IList<FilterData> filters = null)
        {
            // A null user fails here with ArgumentNullException before any repository query runs.
            ArgumentNullException.ThrowIfNull(user, nameof(user));

            return _brandRepository.GetBrandsDirectoryPageItems(user, marketId, brandNameFilter, filters);
        }

        /// <inheritdoc />
        public IEnumerable<IExhibitorBrandDataModel> GetExhibitorBrands(User user, int marketId)
        {
            return _brandRepository.GetExhibitorBrands(user, marketId);
        }

        /// <inheritdoc />
        public ExhibitorFloorMapModel GetExhibitorByFloorMapId(string profileId, int marketId, string floorMapId)
        {
            // The checks run in order, so with several bad arguments the first one (profileId,
            // then marketId, then floorMapId) is reported. A marketId of 0 or below is rejected; 1
            // is the lowest accepted.
            if (string.IsNullOrEmpty(profileId)) { throw new ArgumentException("profileId must be provided.", nameof(profileId)); }
            if (marketId < 1) { throw new ArgumentOutOfRangeException(nameof(marketId), "MarketId must be greater than zero."); }
            if (string.IsNullOrEmpty(floorMapId)) { throw new ArgumentException("floorMapId must be provided.", nameof(floorMapId)); }

            return _brandRepository.GetExhibitorByFloorMapId(profileId, marketId, floorMapId);
        }

        /// <inheritdoc />
        public IEnumerable<IBrandDetailDataModel> GetBrandsForExhibitor(string profileId, string exhibitorId)
        {
            return _brandRepository.GetBrandsForExhibitor(profileId, exhibitorId);
        }

        /// <inheritdoc />
        public int GetBrandsDirectoryPageItemCount(int marketId, string brandNameFilter, IList<FilterData> filters = null)
        {
            return _brandRepository.GetBrandsDirectoryPageItemCount(marketId, brandNameFilter, filters);
        }

        /// <inheritdoc />
        public Exhibitor GetExhibitor(string exhibitorId)
        {
            return _brandRepository.GetExhibitor(exhibitorId);
        }

        /// <inheritdoc />
        public ExhibitorBrandsSummaryModel GetExhibitorBrandsSummary(string profileId, int marketId, string exhibitorId)
        {
            // The two counts come from separate queries: the exhibitor's total brands in the
            // market, and how many of them are on this profile's plan. For example, an exhibitor
            // with five brands, two of them saved by the user, gives BrandCount 5 and
            // BrandsOnMarketPlanCount 2.
            return new ExhibitorBrandsSummaryModel
            {
                BrandCount = _brandRepository.GetExhibitorBrandCount(marketId, exhibitorId),
                BrandsOnMarketPlanCount = _marketPlanRepository.GetBrandsOnMarketPlanCount(profileId, marketId, exhibitorId)
            };
        }
    }
}

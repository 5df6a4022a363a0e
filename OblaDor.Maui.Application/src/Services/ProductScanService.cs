/*
 * Reads and saves product scans tied to a profile's market plan. Saving first makes sure a market
 * plan exists for the profile and market, then makes sure a plan item exists for the exhibitor
 * under that plan. It then writes the scan linked to that item and records a product-scanned
 * activity. Reads go straight to the repository.
 */
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Services;

public class ProductScanService : IProductScanService
{
    private readonly IProductScanRepository _productScanRepository;
    private readonly IMarketPlanService _marketPlanService;
    private readonly IActivityService _activityService;

    public ProductScanService(IProductScanRepository productScanRepository,
                              IMarketPlanService marketPlanService,
                              IActivityService activityService)
    {
        _productScanRepository = productScanRepository;
        _marketPlanService = marketPlanService;
        _activityService = activityService;
    }

    public ProductScan? GetProductScan(string productScanId)
    {
        return _productScanRepository.GetProductScan(productScanId);
    }

    /// <summary>
    /// Lists scans by plan item ID, the same ID that the save stores on each scan.
    /// </summary>
    public IEnumerable<ProductScan> GetProductScans(string marketPlanItemId)
    {
        return _productScanRepository.GetProductScans(marketPlanItemId);
    }

    /// <summary>
    /// Returns the new scan's ID. The ID from each Ensure step feeds the next step, so an empty ID
    /// throws InvalidDataException before the later writes. A plan or plan item created by an
    /// earlier step is kept if a later step throws.
    /// </summary>
    public string SaveProductScan(int marketId, string profileId, string exhibitorId, Product product)
    {
        var marketPlan = _marketPlanService.EnsureMarketPlanExists(profileId, marketId);

        if (string.IsNullOrEmpty(marketPlan.MetaId))
        {
            throw new InvalidDataException($"{nameof(_marketPlanService.EnsureMarketPlanExists)} returned a null or empty marketPlanId");
        }

        var marketPlanItem = _marketPlanService.EnsureMarketPlanItemExists(profileId, marketId, exhibitorId, marketPlan.MetaId);

        if (string.IsNullOrEmpty(marketPlanItem.MetaId))
        {
            throw new InvalidDataException($"{nameof(_marketPlanService.EnsureMarketPlanItemExists)} returned a null or empty marketPlanItemId");
        }

        var productScan = new ProductScan()
                          {
                              marketId = marketId,
                              profileId = profileId,
                              marketPlanItem_id = marketPlanItem.MetaId,
                              product = product
                          };

        var productScanId = _productScanRepository.SaveProductScan(productScan)
                                                  .MetaId;

        if (string.IsNullOrEmpty(productScanId))
        {
            throw new InvalidDataException($"{nameof(_productScanRepository.SaveProductScan)} returned a null or empty productScanId");
        }

        // The activity references the plan item rather than the scan, and it passes no extra ID.
        _activityService.CreateActivity(profileId, marketId, marketPlanItem.MetaId, ActivityType.ProductScanned, null);

        return productScanId;
    }
}

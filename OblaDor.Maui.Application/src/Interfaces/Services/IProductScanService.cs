/*
 * Reads product scans by id or by plan item, and saves a Product for a market, profile and
 * exhibitor, returning a string.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IProductScanService
{
    ProductScan? GetProductScan(string productScanId);
    IEnumerable<ProductScan> GetProductScans(string marketPlanItemId);
    string SaveProductScan(int marketId, string profileId, string exhibitorId, Product product);
}

/*
 * Saves product scans and reads them either one by id or all for a market plan item. The single
 * lookup may return null.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories
{
    public interface IProductScanRepository
    {
        ProductScan? GetProductScan(string productScanId);
        IEnumerable<ProductScan> GetProductScans(string marketPlanItemId);
        ProductScan SaveProductScan(ProductScan productScan);
    }
}

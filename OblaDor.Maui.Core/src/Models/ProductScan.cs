/*
 * Records one product scan, tying the scanned product to a profile, a market and a market plan
 * item.
 */
namespace OblaDor.Maui.Core.Models
{
    public class ProductScan : Entity
    {
        public int? marketId { get; set; }
        public string profileId { get; set; }
        public string marketPlanItem_id { get; set; }
        public Product product { get; set; }
    }
}

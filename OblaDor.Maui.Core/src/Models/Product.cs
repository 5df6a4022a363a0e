namespace OblaDor.Maui.Core.Models
{
    /// <summary>
    /// Product data of a scanned SKU, as the product-data API returns it.
    /// </summary>
    public class Product
    {
        public string? sku                      { get; set; }
        public string? name                     { get; set; }
        public string? description              { get; set; }
        public string[]? imageUrls              { get; set; }
    }
}

/*
 * Product details whose text fields start as empty strings rather than null.
 */
using System.Collections.Generic;

namespace OblaDor.Maui.Models
{
	public class ProductModel
	{
		public string Sku { get; set; } = string.Empty;

		public string Name { get; set; } = string.Empty;

		public string Description { get; set; } = string.Empty;

		public string ProductScanId { get; set; } = string.Empty;

        public string PrimaryImageUrl { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the text fields, this has no default and may be null.
        /// </summary>
        public IEnumerable<string>? ImageUrls { get; set; }

        public bool IsLast { get; set; }
    }
}

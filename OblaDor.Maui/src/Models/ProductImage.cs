/*
 * Name and address of a product image; either value may be null.
 */
namespace OblaDor.Maui.Models
{
	public class ProductImage
	{
		public string? ImageName { get; set; }

		public string? ImageUrl { get; set; }
	}
}

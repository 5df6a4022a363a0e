/*
 * Summary of a past market: its name, season and exhibitor count.
 */
namespace OblaDor.Maui.Models
{
	public class PastMarketItem
	{
		public string Name { get; set; }

		public string Season { get; set; }

		public int ExhibitorsCount { get; set; }
	}
}

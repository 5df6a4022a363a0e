/*
 * Holds the string settings used to reach a site location and its default floor.
 */
namespace OblaDor.Maui.Models
{
	public class MeridianSettings
	{
		public string SiteCode { get; set; }

		public string MeridianLocationID { get; set; }

		public string DefaultMeridianFloorID { get; set; }

		public string MeridianEditorToken { get; set; }
	}
}

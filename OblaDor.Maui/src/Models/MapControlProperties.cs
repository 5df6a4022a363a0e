/*
 * Carries a map request together with the Meridian floor, floor map, location, site code and
 * showroom strings for a map control.
 */
namespace OblaDor.Maui.Models
{
    public class MapControlProperties
    {
        public MapRequest MapRequest { get; set; }
        public string MeridianFloorId { get; set; }
        public string MeridianFloorMapId { get; set; }
        public string MeridianLocationId { get; set; }
        public string MeridianSiteCode { get; set; }
        public string MeridianShowRoom { get; set; }

    }
}

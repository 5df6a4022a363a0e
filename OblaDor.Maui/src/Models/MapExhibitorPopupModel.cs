/*
 * Holds the map control, exhibitor id, brand name and location text for an exhibitor popup on the
 * map.
 */
using OblaDor.Maui.Controls;

namespace OblaDor.Maui.Models
{
    public class MapExhibitorPopupModel
    {
        public MapControl MapControl { get; set; }
        public string ExhibitorId { get; set; }
        public string BrandName { get; set; }
        public string Location { get; set; }
    }
}

/*
 * A showroom location given by building, floor, floor map and room ids, all strings. Exhibitor's
 * copy constructor copies each showroom through the constructor below.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Showroom
    {
        public string? buildingId     { get; set; }
        public string? floor          { get; set; }
        public string? floorMapId     { get; set; }
        public string? roomId         { get; set; }

        public Showroom()
		{
		}

		public Showroom(Showroom showroom)
		{
			buildingId = showroom.buildingId;
			floor = showroom.floor;
			floorMapId = showroom.floorMapId;
			roomId = showroom.roomId;
		}
	}
}

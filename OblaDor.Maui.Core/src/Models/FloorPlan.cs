/*
 * Root of a building map: an array of Buildings. The copy constructor copies each Building, and
 * Building in turn copies its Floors, so a copied plan shares no mutable object with its source.
 */
namespace OblaDor.Maui.Core.Models
{
    public class FloorPlan
    {
        public Building[]? buildings { get; set; }

        public FloorPlan()
        {
        }

        // Copy constructor
        public FloorPlan(FloorPlan floorPlan)
        {
            if (floorPlan.buildings != null )
            {
                List<Building> buildings = [];

                foreach( var building in  floorPlan.buildings )
                {
                    buildings.Add(new Building(building));
                }

                this.buildings = buildings.ToArray();
            }
        }
    }
}

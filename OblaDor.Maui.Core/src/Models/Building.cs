/*
 * A building in a floor plan, holding its floors. The copy constructor copies each Floor into a
 * new array, so the copy never shares a Floor with its source.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Building
    {
        public Floor[]? floors                  { get; set; }
        public string? meridianLocationId       { get; set; }
        public string? name                     { get; set; }

        public Building()
        {
        }

        // Copy constructor
        public Building(Building building)
        {
            // A null floors array stays null, while an empty array becomes a new empty array.
            if (building.floors != null )
            {
                List<Floor> floors = [];

                foreach(var floor in building.floors)
                {
                    floors.Add(new Floor(floor));
                }

                this.floors = floors.ToArray();
            }

            meridianLocationId = building.meridianLocationId;
            name = building.name;
        }
    }
}

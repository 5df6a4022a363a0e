/*
 * A floor of a Building, with display colors, a location id, a name, a string number and an int
 * floorNumber. Every value is immutable, so the field-by-field copy constructor gives an
 * independent object.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Floor
    {
        public string? bgColor                  { get; set; }
        public string? fontColor                { get; set; }
        public string? meridianLocationId       { get; set; }
        public string? name                     { get; set; }
        public string? number                   { get; set; }
        public int? floorNumber                 { get; set; }

        public Floor()
        {
        }

        // Copy Constructor
        public Floor(Floor floor)
        {
            bgColor             = floor.bgColor;
            fontColor           = floor.fontColor;
            meridianLocationId  = floor.meridianLocationId;
            name                = floor.name;
            number              = floor.number;
            floorNumber         = floor.floorNumber;
        }
    }
}

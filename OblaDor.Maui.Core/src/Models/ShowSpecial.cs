/*
 * A show special with a line name and a description. It has no copy constructor, so Exhibitor
 * copies share these objects with their source.
 */
namespace OblaDor.Maui.Core.Models
{
    public class ShowSpecial
    {
        public string? lineName             { get; set; }
        public string? description          { get; set; }

        public ShowSpecial()
        {
        }
    }
}

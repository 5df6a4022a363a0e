/*
 * Holds one number or letter label for a quick scroll index.
 */
namespace OblaDor.Maui.Models
{
    public class QuickScrollModel
    {
        public string NumberOrLetter { get; set; }
    }
}

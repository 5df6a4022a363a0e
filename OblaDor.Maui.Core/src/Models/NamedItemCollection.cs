/*
 * A display name with an array of item strings, used by Filter. The copy constructor shares the
 * items array with the source rather than cloning it.
 */
namespace OblaDor.Maui.Core.Models
{
    public class NamedItemCollection
    {
        public string? displayName  { get;set; }
        public string[]? items      { get; set; }

        public NamedItemCollection()
        {
        }

        // Copy constructor
        public NamedItemCollection(NamedItemCollection namedItemCollection)
        {
            displayName = namedItemCollection.displayName;
            items = namedItemCollection.items;
        }
    }
}

/*
 * A list of BrandCard items labelled by a Key, copied from the given list when built.
 */
namespace OblaDor.Maui.Models
{
    public class GroupedCollection : List<BrandCard>
    {
        public string Key { get; set; }

        public GroupedCollection(string key, List<BrandCard> items) : base(items)
        {
            Key = key;
        }
    }
}

/*
 * Entity holding a market's filter options, each stored as a NamedItemCollection. The copy
 * constructor gives each non-null collection a new NamedItemCollection and leaves null ones null.
 * The items arrays inside those collections are still shared with the source.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Filter : Entity
    {
        public NamedItemCollection? exhibitorBuyingPreferences  { get; set; }
        public int? marketId									{ get; set; }
        public NamedItemCollection? pricePoints                 { get; set; }
        public NamedItemCollection? specialProductServiceOfferings { get; set; }
        public NamedItemCollection? styles                      { get; set; }

        public Filter()
        {
        }

        // Copy constructor
        public Filter(Filter filter) : base(filter)
        {
            if(filter.exhibitorBuyingPreferences != null)
            {
                exhibitorBuyingPreferences = new NamedItemCollection(filter.exhibitorBuyingPreferences);
            }

            marketId = filter.marketId;

            if(filter.pricePoints != null)
            {
                pricePoints = new NamedItemCollection(filter.pricePoints);
            }

            if(filter.specialProductServiceOfferings != null)
            {
                specialProductServiceOfferings = new NamedItemCollection(filter.specialProductServiceOfferings);
            }

            if (filter.styles != null)
            {
                styles = new NamedItemCollection(filter.styles);
            }
        }
    }
}

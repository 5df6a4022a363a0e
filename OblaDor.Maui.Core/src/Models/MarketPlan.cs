/*
 * Entity tying a plan to a marketId and a profileId. The copy constructor adds these two fields to
 * the Entity copy.
 */
namespace OblaDor.Maui.Core.Models
{
	public class MarketPlan : Entity
	{
		public int?		marketId 			{ get; set; }
		public string?	profileId 			{ get; set; }

		public MarketPlan()
		{
		}

        // Copy constructor
        public MarketPlan(MarketPlan marketPlan) : base(marketPlan)
		{
			marketId = marketPlan.marketId;
			profileId = marketPlan.profileId;
		}
    }
}

/*
 * Entity for one item of a market plan, linked by ids to an exhibitor, brands, a market, the plan
 * and a profile, with notes and a schedule attached.
 */
namespace OblaDor.Maui.Core.Models
{
	public class MarketPlanItem : Entity
	{
		public string[]? brand_ids 			{ get; set; }
		public string? exhibitor_id 		{ get; set; }
		public int? marketId 				{ get; set; }
		public string? marketPlan_id 		{ get; set; }
		public Note[]? notes 				{ get; set; }
		public string? profileId 			{ get; set; }
		public Schedule? schedule 			{ get; set; }

		public MarketPlanItem()
		{
		}

        // Copy constructor
        public MarketPlanItem(MarketPlanItem marketPlanItem) : base(marketPlanItem)
		{
			brand_ids 			= marketPlanItem.brand_ids;
			exhibitor_id 		= marketPlanItem.exhibitor_id;
			marketId 			= marketPlanItem.marketId;
			marketPlan_id 		= marketPlanItem.marketPlan_id;
			// Notes are copied one by one into a new array, and a null notes array stays null.
			// brand_ids and schedule, by contrast, are shared with the source.
			notes 				= marketPlanItem.notes?.Select(ns => new Note(ns)).ToArray();
			profileId 			= marketPlanItem.profileId;
			schedule 			= marketPlanItem.schedule;
		}
	}
}

/*
 * Flattens a market plan item and its visited flag into a plain object whose ids are null when the
 * data model has no MarketPlanItem.
 */
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Models
{
	public class MarketPlanItemModel
	{
		public string MetaId { get; set; }

		public string ProfileId { get; set; }

		public int? MarketId { get; set; }

		public string ExhibitorId { get; set; }

		public bool Visited { get; set; }

		public MarketPlanItemModel(IMarketPlanItemDataModel dataModel)
		{
			Update(dataModel);
		}

		/// <summary>
		/// Private, so only the constructor fills the model. dataModel itself must not be null, but
		/// a null MarketPlanItem leaves the ids and MarketId null.
		/// </summary>
		private void Update(IMarketPlanItemDataModel dataModel)
		{
			MetaId = dataModel.MarketPlanItem?.MetaId;
			ProfileId = dataModel.MarketPlanItem?.profileId;
			MarketId = dataModel.MarketPlanItem?.marketId;
			ExhibitorId = dataModel.MarketPlanItem?.exhibitor_id;
			Visited = dataModel.Visited;
		}
	}
}

/*
 * Groups market plan cards under one building and floor pair, which both act as the group's key.
 */
using OblaDor.Maui.Application.Collections;

namespace OblaDor.Maui.Models
{
	public class MarketPlanItemModelGroup : BaseGroupedList<MarketPlanItemCard>
    {
		public string BuildingId { get; set; }

		public int? FloorNumber { get; set; }

		public MarketPlanItemModelGroup(string buildingId, int? floorNumber)
		{
			BuildingId = buildingId;
			FloorNumber = floorNumber;
		}

		/// <summary>
		/// Same sum as MarketPlanItemCard.GetGroupHashCode; a null building or floor contributes 0.
		/// </summary>
		public override int GetGroupHashCode()
		{
			return (BuildingId?.GetHashCode() ?? 0) + (FloorNumber?.GetHashCode() ?? 0);
		}
	}
}

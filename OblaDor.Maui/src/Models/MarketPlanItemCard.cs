/*
 * Builds a display card for one market plan entry by copying exhibitor and schedule fields out of
 * an IMarketPlanTabItemDataModel, and turns brand ids into names through a dictionary the caller
 * passes in. The data constructor fills the card by calling Update, while the bool constructor
 * only marks a see-all card and leaves every data field at its default. Update can be called again
 * to refresh the same instance. GetGroupHashCode lets cards be matched to building-and-floor
 * groups.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.Models
{
	public partial class MarketPlanItemCard : ObservableObject, IGroupable
	{
		/// <summary>
		/// The generated IsExpanded property raises change notifications; the other properties here
		/// are plain and do not, including when Update sets them.
		/// </summary>
		[ObservableProperty]
		private bool _isExpanded;

		public string MarketPlanItemId { get; set; }

		public string ExhibitorId { get; set; }

		public string ExhibitorName { get; set; }

        public string ExhibitorLogo { get; set; }

        public Showroom[] Showrooms { get; set; }

        /// <summary>
        /// With no schedule this returns default(DateTimeOffset), so check HasDateTime before using
        /// it.
        /// </summary>
        public DateTimeOffset DateTime { get => _dateTime.GetValueOrDefault(); }

		public bool HasDateTime { get => _dateTime.HasValue; }

        public bool IsSeeAll { get; }

        public string BuildingId { get; set; }

		public int? FloorNumber { get; set; }

        public Note[] Notes { get; set; }

        /// <summary>
        /// Gives the current culture's day abbreviation and a two-digit day, so a Tuesday the 5th
        /// reads "Tue 05"; it is empty when there is no date.
        /// </summary>
        public string DateShortText => _dateTime?.ToString(formatDayNumber) ?? "";

        public bool Visited { get; set; }

        public int BrandNamesCount { get; set; }

        public bool NewToMarket { get; set; }

        public string[] BrandNames { get; set; } = [];

        DateTimeOffset? _dateTime;

        const string formatDayNumber = "ddd dd";

        public MarketPlanItemCard(IMarketPlanTabItemDataModel dataModel, IDictionary<string, string> brandNames)
		{
			Update(dataModel, brandNames);
		}

		public MarketPlanItemCard(bool isSeeAll)
		{
			IsSeeAll = isSeeAll;
		}
	
		public void Update(IMarketPlanTabItemDataModel dataModel, IDictionary<string, string> brandNames)
		{
			MarketPlanItemId = dataModel.MarketPlanItem?.MetaId;
			ExhibitorId = dataModel.Exhibitor?.MetaId;
			ExhibitorName = dataModel.Exhibitor?.name;
            ExhibitorLogo = dataModel.Exhibitor?.logo;
            Showrooms = dataModel.Exhibitor?.showrooms;
            _dateTime = dataModel.MarketPlanItem?.schedule?.dateTime;
			BuildingId = dataModel.Exhibitor?.defaultBuildingId;
			FloorNumber = dataModel.Exhibitor?.defaultFloorNumber;
            Notes = dataModel.MarketPlanItem?.notes;
            Visited = dataModel.Visited;
            NewToMarket = dataModel.Exhibitor?.newToMarket ?? false;

            #region Population of BrandNames Start

            // Brand names are rebuilt only when the plan item has a non-empty brand_ids array and
            // an exhibitor; otherwise BrandNames and BrandNamesCount are left as they were, which
            // is an empty array and 0 on a new card.
            if ((dataModel is not null)&&
              (dataModel.MarketPlanItem is not null) &&
              (dataModel.MarketPlanItem.brand_ids is not null) &&
              (dataModel.Exhibitor is not null) &&
              (dataModel.MarketPlanItem.brand_ids.Length > 0))
            {
                List<string> brndNames = new List<string>();
                foreach (var brandId in dataModel.MarketPlanItem.brand_ids)
                {
                    // Ids missing from the dictionary are skipped and repeated ids repeat their
                    // names, in brand_ids order. For example, ids ["a","x","a"] with only "a"
                    // mapped give two names and a count of 2.
                    if (brandNames.TryGetValue(brandId, out string? brandName))
                        brndNames.Add(brandName);
                }

                BrandNames = brndNames.ToArray();
                BrandNamesCount = BrandNames.Length;
            }

            #endregion

        }

		public override string ToString()
		{
			return $"{GetType().Name}: {ExhibitorName} - {ExhibitorId}";
		}

		public int GetGroupHashCode()
		{
			// Uses the same formula as MarketPlanItemModelGroup, so a card and a group with equal
			// BuildingId and FloorNumber return equal values. A null building with floor 3 gives 0
			// + 3 = 3. Different pairs can add up to the same sum, and string hashes change
			// between process runs.
			return (BuildingId?.GetHashCode() ?? 0) + (FloorNumber?.GetHashCode() ?? 0);
		}
	}
}

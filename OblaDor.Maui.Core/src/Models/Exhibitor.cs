/*
 * Entity describing an exhibitor in a market: company and contact data, classification string
 * arrays, showrooms and show specials. The copy constructor mixes deep and shallow copying.
 * companyInformation, contactInfo and each showroom become new objects, while the string arrays
 * and showSpecials are shared with the source. ToString adds categories and two ids to the Entity
 * text.
 */
using OblaDor.Maui.Core.Extensions;

namespace OblaDor.Maui.Core.Models
{
	public class Exhibitor : Entity
	{
		public string[]?        categories 	                { get; set; }
		public CompanyInformation? companyInformation 			{ get; set; }
		public ContactInfo? contactInfo 						{ get; set; }
		public string[]? exhibitorBuyingPreferences 			{ get; set; }
		public string? exhibitorCoreBrandId 					{ get; set; }
		public int? marketId 									{ get; set; }
		public string? name 									{ get; set; }
		public string[]? pricePoints 							{ get; set; }
		public ShowSpecial[]? showSpecials 						{ get; set; } // array of exhibitor showSpecial objects
		public Showroom[]? showrooms 							{ get; set; } // array of exhibitor showroom objects
		public string[]? specialProductServiceOfferings 		{ get; set; }
		public string[]? styles 								{ get; set; }
		public string? defaultBuildingId 						{ get; set; }
		public int? defaultFloorNumber 							{ get; set; }
		public string? logo 									{ get; set; }
		public string? heroImageUrl 							{ get; set; }
		public bool? newToMarket 								{ get; set; }

        public bool? hasBrands                                  { get; set; }

        public Exhibitor()
		{
		}

        // Copy constructor
        public Exhibitor(Exhibitor exhibitor) : base(exhibitor)
		{
			// categories and the other string arrays below are shared by reference, so changing an
			// element through the copy also changes the source.
			categories = exhibitor.categories;

            if (exhibitor.companyInformation != null)
            {
                companyInformation = new CompanyInformation(exhibitor.companyInformation);
            }

            if (exhibitor.contactInfo != null)
            {
                contactInfo = new ContactInfo(exhibitor.contactInfo);
            }

            exhibitorBuyingPreferences = exhibitor.exhibitorBuyingPreferences;
			exhibitorCoreBrandId = exhibitor.exhibitorCoreBrandId;
			marketId = exhibitor.marketId;
			name = exhibitor.name;
			pricePoints = exhibitor.pricePoints;
			// showSpecials is shared, not copied, so editing a ShowSpecial through the copy also
			// changes the source; ShowSpecial has no copy constructor.
			showSpecials = exhibitor.showSpecials;

			// Unlike companyInformation and contactInfo, which stay null when the source's are
			// null, showrooms becomes an empty array when the source has none. Copies therefore
			// always have a non-null showrooms array.
			var showrooms = new List<Showroom>();

			if (exhibitor.showrooms != null)
			{
				foreach (var showroom in exhibitor.showrooms)
				{
					showrooms.Add(new Showroom(showroom));
				}
			}

			this.showrooms = showrooms.ToArray();

			specialProductServiceOfferings = exhibitor.specialProductServiceOfferings;
			styles = exhibitor.styles;
			defaultBuildingId = exhibitor.defaultBuildingId;
			defaultFloorNumber = exhibitor.defaultFloorNumber;
			logo = exhibitor.logo;
			heroImageUrl = exhibitor.heroImageUrl;
            newToMarket = exhibitor.newToMarket;
            hasBrands = exhibitor.hasBrands;
        }

        public override string ToString()
        {
            // categories is a string[], so this call uses the IEnumerable overload. It writes
            // "[a,b]", or an empty text when categories is null.
            return $"{base.ToString()} categories: {categories.ToDebugString()} exhibitorCoreBrandId: {exhibitorCoreBrandId} marketId: {marketId}";
        }
    }
}

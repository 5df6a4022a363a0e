/*
 * Entity describing a brand in a market, linked to an exhibitor through exhibitor_id, with
 * category names, a logo and a few nullable flags.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Brand : Entity
    {
        public string[]?    categories          { get; set; }
        public string?      exhibitor_id          { get; set; }
        public int?         externalBrandId     { get; set; }
        public bool?        isExhibitorBrand    { get; set; }
        public string?      logo                { get; set; }
        public int?         marketId            { get; set; }
        public string?      name                { get; set; }
        public bool?        newToMarket         { get; set; }

        public Brand()
        {
        }

        // Copy constructor
        public Brand(Brand brand) : base(brand)
        {
            // The copy shares the categories array with the source, so changing an element through
            // one object shows in the other. The remaining fields are strings or nullable values
            // and copy independently.
            categories          = brand.categories;
            exhibitor_id          = brand.exhibitor_id;
            externalBrandId     = brand.externalBrandId;
            isExhibitorBrand    = brand.isExhibitorBrand;
            logo                = brand.logo;
            marketId            = brand.marketId;
            name                = brand.name;
            newToMarket         = brand.newToMarket;
        }
    }
}

/*
 * Describes a content block in a market with area, sortOrder and blockType values and a details
 * object. MarketContentBlockDetails holds the block's header, links, featured tiles, exhibitor ids
 * and icon presets. MarketContentBlockDataIconPresets describes one icon. All three types have
 * copy constructors, but these copy nested objects and arrays only by reference.
 */
namespace OblaDor.Maui.Core.Models
{
    public class MarketContentBlock : Entity
    {
        public int? marketId                            { get; set; }
        public string? area                             { get; set; }
        public int? sortOrder                           { get; set; }
        public string? blockType                        { get; set; }
        public MarketContentBlockDetails? data          { get; set; }

		public MarketContentBlock()
		{
		}

        // Copy constructor
        public MarketContentBlock(MarketContentBlock marketContentBlock) : base(marketContentBlock)
		{
            marketId                = marketContentBlock.marketId;
            area                    = marketContentBlock.area;
            sortOrder               = marketContentBlock.sortOrder;
            blockType               = marketContentBlock.blockType;
            // data is assigned by reference rather than through the MarketContentBlockDetails copy
            // constructor. A copied block and its source therefore share one details object, and a
            // change to it shows in both.
            data                    = marketContentBlock.data;
        }
	}

    /// <summary>
    /// One icon entry in MarketContentBlockDetails.iconPresets: a name, a glyph, a uri and the
    /// navigateInApp flag. All four values are immutable, so the copy constructor gives an
    /// independent object.
    /// </summary>
    public class MarketContentBlockDataIconPresets
    {
        public string? name                     { get; set; }
        public string? glyph                    { get; set; }
        public string? uri                      { get; set; }
        public bool? navigateInApp              { get; set; }

        public MarketContentBlockDataIconPresets()
        {
        }

        // Copy constructor
        public MarketContentBlockDataIconPresets(MarketContentBlockDataIconPresets marketContentBlockDataIconPresets)
        {
            name = marketContentBlockDataIconPresets.name;
            glyph = marketContentBlockDataIconPresets.glyph;
            uri = marketContentBlockDataIconPresets.uri;
            navigateInApp = marketContentBlockDataIconPresets.navigateInApp;
        }
    }

    public class MarketContentBlockDetails
    {
        public string? header                   { get; set; }
        public string? uriText                  { get; set; }
        public string? uri                      { get; set; }
        public bool? navigateInApp              { get; set; }
        public MarketContentBlockDataFeaturedContent[]? featuredTiles { get; set; }
        public string[]? exhibitor_ids          { get; set; }
        public MarketContentBlockDataIconPresets[]? iconPresets    { get; set; }
        public string? imageUri                 { get; set; }
        public string? externalUri              { get; set; }

        public MarketContentBlockDetails()
        {
        }

        // Copy constructor
        public MarketContentBlockDetails(MarketContentBlockDetails marketContentBlockDetails)
        {
            header        = marketContentBlockDetails.header;
            uriText       = marketContentBlockDetails.uriText;
            uri           = marketContentBlockDetails.uri;
            navigateInApp = marketContentBlockDetails.navigateInApp;
            // featuredTiles, exhibitor_ids and iconPresets are shared arrays, so element changes
            // made through either the copy or the source show in both.
            featuredTiles = marketContentBlockDetails.featuredTiles;
            exhibitor_ids = marketContentBlockDetails.exhibitor_ids;
            iconPresets   = marketContentBlockDetails.iconPresets;
            imageUri      = marketContentBlockDetails.imageUri;
            externalUri   = marketContentBlockDetails.externalUri;
        }
    }
}

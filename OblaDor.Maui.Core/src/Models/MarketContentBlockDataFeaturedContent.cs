/*
 * Holds the data for one featured content tile: an exhibitor reference, an image, a target link
 * and header texts.
 */
namespace OblaDor.Maui.Core.Models
{
    public class MarketContentBlockDataFeaturedContent
    {
        public string exhibitorId { get; set; }
        public string imageUri { get; set; }
        public string uri { get; set; }
        /// <summary>
        /// Nullable, so an absent value stays distinct from false.
        /// </summary>
        public bool? navigateInApp { get; set; }
        public string tileHeader { get; set; }
        public string tileSubHeader { get; set; }
        public string tileSubGlyph { get; set; }
    }
}

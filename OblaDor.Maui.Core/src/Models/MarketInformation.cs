/*
 * An information entry with display text, an optional link and a sortOrder. All values are
 * immutable, so the copy constructor gives a fully independent object.
 */
namespace OblaDor.Maui.Core.Models
{
    public class MarketInformation
    {
        public int? sortOrder   { get; set; }
        public string? text     { get; set; }
        public string? textUrl  { get; set; }

        public MarketInformation()
        {
        }

        // Copy constructor
        public MarketInformation(MarketInformation marketInformation)
        {
            sortOrder   = marketInformation.sortOrder;
            text        = marketInformation.text;
            textUrl     = marketInformation.textUrl;
        }
    }
}

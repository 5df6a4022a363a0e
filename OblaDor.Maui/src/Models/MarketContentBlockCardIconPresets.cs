/*
 * Copies one icon preset from content block data, its name, glyph and link, into a model whose
 * MarketContentBlockUri is created with the instance and filled in place.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Models
{

    public class MarketContentBlockCardIconPresets
    {
        public String Name { get; set; }
        public String Glyph { get; set; }
        public MarketContentBlockUri MarketContentBlockUri { get; set; } = new MarketContentBlockUri();

        public MarketContentBlockCardIconPresets(MarketContentBlockDataIconPresets presets)
        {
            this.Name = presets.name;
            this.Glyph = presets.glyph;
            this.MarketContentBlockUri.Uri = presets.uri;
            this.MarketContentBlockUri.NavigateInApp = presets.navigateInApp;
        }
    }
}

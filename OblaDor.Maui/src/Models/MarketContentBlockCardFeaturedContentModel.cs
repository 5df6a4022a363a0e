/*
 * Turns one featured tile from content block data into a bindable tile, copying its exhibitor id,
 * image, header texts, glyph and link settings.
 */
using OblaDor.Maui.Core.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.Models;

public partial class MarketContentBlockCardFeaturedContent : ObservableObject
{
    public string ExhibitorId { get; set; }
    public string ImageUri { get; set; }
    public MarketContentBlockUri MarketContentBlockUri { get; set; } = new MarketContentBlockUri();

    /// <summary>
    /// Observable so the tile view updates when MarketContentBlockModel marks the exhibitor as
    /// being in the market plan; it starts false on construction.
    /// </summary>
    [ObservableProperty]
    private bool _isAddedToPlan;

    public string TileHeader { get; set; }
    public string TileSubHeader { get; set; }

    public string TileSubGlyph { get; set; }

    public MarketContentBlockCardFeaturedContent(MarketContentBlockDataFeaturedContent featuredContent)
    {
        this.ExhibitorId = featuredContent.exhibitorId;
        this.ImageUri = featuredContent.imageUri;
        this.MarketContentBlockUri.Uri = featuredContent.uri;
        this.MarketContentBlockUri.NavigateInApp = featuredContent.navigateInApp;
        this.TileHeader = featuredContent.tileHeader;
        this.TileSubHeader = featuredContent.tileSubHeader;
        this.TileSubGlyph = featuredContent.tileSubGlyph;
        this.IsAddedToPlan = false;
    }
}

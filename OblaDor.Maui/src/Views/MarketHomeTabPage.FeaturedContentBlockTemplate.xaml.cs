/*
 * Builds the data template for featured content blocks on the market home tab. Each card it
 * creates binds its header, link text, link target and tiles to the item's
 * MarketContentBlockModel, while its three commands bind to the page's ViewModel, so taps from any
 * card reach the same page-level commands.
 */
namespace OblaDor.Maui.Views;

using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;
using Microsoft.Maui.Controls;


public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
    /// <summary>
    /// The factory lambda runs for each templated item, so every block gets its own card and
    /// bindings.
    /// </summary>
    private DataTemplate CreateFeaturedContentBlockTemplate() => new DataTemplate(() =>
    {
        var featuredContentCardView = new FeaturedContentCardView
        {
            Padding = new Thickness(12, 0, 0, 0),
        };

        featuredContentCardView.SetBinding(
            FeaturedContentCardView.HeaderProperty,
            nameof(MarketContentBlockModel.Header));
        featuredContentCardView.SetBinding(
            FeaturedContentCardView.UriTextProperty,
            nameof(MarketContentBlockModel.UriText));
        // Setting source to the page resolves ViewModel against the page rather than the item's
        // binding context, which has no such property.
        featuredContentCardView.SetBinding(
            FeaturedContentCardView.CtaCommandProperty,
            new Binding("ViewModel.GoToUriCommand", source: this));
        // The parameter comes from the item, so the shared page command receives this block's own
        // URI.
        featuredContentCardView.SetBinding(
            FeaturedContentCardView.CtaCommandParameterProperty,
            nameof(MarketContentBlockModel.MarketContentBlockUri));
        featuredContentCardView.SetBinding(
            FeaturedContentCardView.FeaturedContentsProperty,
            nameof(MarketContentBlockModel.FeaturedTiles));
        featuredContentCardView.SetBinding(
            FeaturedContentCardView.TappedFeaturedContentItemCardCommandProperty,
            new Binding("ViewModel.GoToFeaturedContentCommand", source: this));
        featuredContentCardView.SetBinding(
            FeaturedContentCardView.TappedFeaturedContentItemCardAddToPlanCommandProperty,
            new Binding("ViewModel.AddFeaturedContentToPlanCommand", source: this));

        return featuredContentCardView;
    });
}

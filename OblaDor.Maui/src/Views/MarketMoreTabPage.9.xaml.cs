/*
 * Builds the item template that renders each market content block as a featured content card.
 * Per-block values bind to the item the template is applied to, while every command binds to the
 * page's ViewModel, so all cards share one set of handlers.
 */
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;
using RaygunLogger;

namespace OblaDor.Maui.Views;

/// <summary>
/// The market more tab page code behind;
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{
    /// <summary>
    /// Creates the template that shows a featured content block as a card.
    /// </summary>
    private DataTemplate CreateFeaturedContentBlockTemplate()
    {
        // The factory lambda runs for each item the list creates a view for, so every block gets
        // its own card.
        return new DataTemplate(() =>
        {
            var card = new FeaturedContentCardView
            {
                Padding = new Thickness(12, 0, 0, 0)
            };

            // Bindings with no explicit source resolve against the card's BindingContext, which
            // MAUI sets to the item being shown.
            card.SetBinding(FeaturedContentCardView.HeaderProperty, nameof(MarketContentBlockModel.Header));
            card.SetBinding(FeaturedContentCardView.UriTextProperty, nameof(MarketContentBlockModel.UriText));
            // Commands use the page as the binding source because the item has no commands. The
            // path is a string, so renaming the command is not caught at compile time.
            card.SetBinding(FeaturedContentCardView.CtaCommandProperty,
                new Binding("ViewModel.GoToUriCommand", source: this));
            // The block's URI becomes the command parameter, so GoToUriCommand knows where to
            // navigate.
            card.SetBinding(FeaturedContentCardView.CtaCommandParameterProperty, nameof(MarketContentBlockModel.MarketContentBlockUri));
            card.SetBinding(FeaturedContentCardView.FeaturedContentsProperty, nameof(MarketContentBlockModel.FeaturedTiles));
            // Commands for tapping a tile and for adding it to the plan also come from the page's
            // ViewModel rather than from each block.
            card.SetBinding(FeaturedContentCardView.TappedFeaturedContentItemCardCommandProperty,
                new Binding("ViewModel.GoToFeaturedContentCommand", source: this));
            card.SetBinding(FeaturedContentCardView.TappedFeaturedContentItemCardAddToPlanCommandProperty,
                new Binding("ViewModel.AddFeaturedContentToPlanCommand", source: this));

            return card;
        });
    }
}

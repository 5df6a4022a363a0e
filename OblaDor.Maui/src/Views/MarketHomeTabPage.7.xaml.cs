/*
 * Builds a data template that makes a big image card for each content block. Header, image URI and
 * command parameter bind to the block, while the tap command binds to the page's view model.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewModels.Partial;
using OblaDor.Maui.ViewsPartial;
using Common;
using MockupCommerceApp.ResourceModel;
using MockupCommerceApp.ResourceModel.SmartHome;

namespace OblaDor.Maui.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
    {
        // Large image card for a content block; tapping the image runs the view model's GoToUriCommand.
        private DataTemplate CreateBigImageCardTemplate()
        {
            // The factory runs each time the template creates a view, so each card gets its own
            // bindings, resolved against the item that becomes its binding context.
            return new DataTemplate(() =>
            {
                var bigImageCard = new BigImageCardView();
                bigImageCard.SetBinding(BigImageCardView.HeaderProperty, nameof(MarketContentBlockModel.Header));
                // The source is the page rather than the item, so the command path starts at the
                // page's ViewModel property.
                bigImageCard.SetBinding(BigImageCardView.ImageCommandProperty, new Binding("ViewModel.GoToUriCommand", source: this));
                // The command receives the tapped block's own URI.
                bigImageCard.SetBinding(BigImageCardView.ImageCommandParameterProperty, nameof(MarketContentBlockModel.MarketContentBlockUri));
                bigImageCard.SetBinding(BigImageCardView.ImageUriProperty, nameof(MarketContentBlockModel.ImageUri));
                return bigImageCard;
            });
        }
    }
}

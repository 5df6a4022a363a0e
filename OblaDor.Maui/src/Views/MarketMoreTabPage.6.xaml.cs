/*
 * Builds an item template for the market more tab in which each icon presets card shows one
 * content block's data and sends its taps to the page's view model.
 */
namespace OblaDor.Maui.Views;

using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{
    private DataTemplate CreateIconPresetsCardTemplate()
    {
        // The factory runs for each realized item, so every card gets its own bindings.
        return new DataTemplate(() =>
        {
            var card = new IconPresetsCardView();
            card.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new Thickness(12, 0, 0, 0));

            card.SetBinding(IconPresetsCardView.HeaderProperty, new Binding(nameof(MarketContentBlockModel.Header)));
            card.SetBinding(IconPresetsCardView.UriTextProperty, new Binding(nameof(MarketContentBlockModel.UriText)));
            // Commands bind to this page, because each card's binding context is a content block
            // item rather than the view model.
            card.SetBinding(IconPresetsCardView.CtaCommandProperty, new Binding("ViewModel.GoToUriCommand", source: this));
            // The block's URI is the argument GoToUriCommand receives.
            card.SetBinding(IconPresetsCardView.CtaCommandParameterProperty, new Binding(nameof(MarketContentBlockModel.MarketContentBlockUri)));
            card.SetBinding(IconPresetsCardView.IconPresetsProperty, new Binding(nameof(MarketContentBlockModel.IconPresets)));
            card.SetBinding(IconPresetsCardView.TappedIconPresetCommandProperty, new Binding("ViewModel.GoToIconPresetCommand", source: this));

            return card;
        });
    }
}

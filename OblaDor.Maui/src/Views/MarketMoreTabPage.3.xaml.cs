/*
 * Hosts the market "more" tab, handing its view model to the shared tab base page and building a
 * fallback label template for unknown content blocks.
 */
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using Microsoft.Maui.Controls;

namespace OblaDor.Maui.Views;

public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{
    public MarketMoreTabPage(MarketMoreTabViewModel marketMoreTabViewModel) : base(marketMoreTabViewModel)
    {
        InitializeComponent();
    }

    private static DataTemplate CreateUnknownBlockTemplate()
    {
        // The factory runs for each realized item, so every block gets its own Label.
        return new DataTemplate(() =>
        {
            var label = new Label();
            // A null TypeString falls back to the "null" TargetNullValue.
            label.SetBinding(Label.TextProperty, new Binding(nameof(MarketContentBlockModel.TypeString), stringFormat: "Unknown MarketContentBlockType: {0}")
            {
                TargetNullValue = "null"
            });
            // Dynamic, so the color follows later resource changes.
            label.SetDynamicResource(Label.TextColorProperty, "OrangeBackgroundLight");
            label.FontFamily = "CentraSelvelix-Book";
            label.FontSize = Device.GetNamedSize(NamedSize.Micro, label.GetType());
            return label;
        });
    }
}

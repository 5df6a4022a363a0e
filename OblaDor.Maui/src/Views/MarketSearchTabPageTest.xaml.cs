/*
 * XAML page that passes its view model and navigation service to the shared market-tab base page.
 */
using OblaDor.Maui.Converters;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

public partial class MarketSearchTabPageTest : BaseMarketTabContentPage<MarketSearchTabViewModelTest>
{
    public MarketSearchTabPageTest(MarketSearchTabViewModelTest viewModel, Interfaces.IAppNavigation appNavigation)
        : base(viewModel, appNavigation)
    {
        // Loads the controls declared in XAML after the base constructor has run.
        InitializeComponent();
    }
}

/*
 * Builds the page's XAML layout, then binds it to the given view model.
 */
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{
    public MarketMoreTabPage(MarketMoreTabViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();

        // XAML bindings on this page resolve against ViewModel.
        BindingContext = ViewModel;
    }
}

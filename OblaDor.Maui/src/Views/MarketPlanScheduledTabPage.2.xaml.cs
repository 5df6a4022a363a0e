/*
 * Builds the scheduled market-plan tab page: it hands its view model to the base tab page, loads
 * the XAML, then sets the background.
 */
using OblaDor.Maui.ViewModels;
using PopupCore.Maui;

namespace OblaDor.Maui.Views;

public partial class MarketPlanScheduledTabPage : BaseMarketTabContentPage<MarketPlanScheduledTabViewModel>
{
    public MarketPlanScheduledTabPage(MarketPlanScheduledTabViewModel viewModel)
        : base(viewModel) 
    { 
        InitializeComponent();
        // This is set after InitializeComponent, so it overrides any background the XAML assigns.
        BackgroundColor = Resources.GetResource<Color>("SecondaryBackgroundDialogColor");
    }

}

/*
 * Builds a market tab page from its XAML and the view model it is given.
 */
using OblaDor.Maui.Helpers;
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using MediatR;
using Syncfusion.Maui.Toolkit.Carousel;

namespace OblaDor.Maui.Views;

public partial class MarketPlanScheduledTabPage : BaseMarketTabContentPage<MarketPlanScheduledTabViewModel>
{
    public MarketPlanScheduledTabPage(MarketPlanScheduledTabViewModel viewModel)
    {
        this.InitializeComponent();
        // One view model instance serves as both the XAML binding source and the base page's
        // ViewModel.
        this.BindingContext = this.ViewModel = viewModel;
    }
}

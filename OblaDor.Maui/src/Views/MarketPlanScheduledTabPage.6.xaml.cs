/*
 * Hands the injected view model, logger and filter bottom sheet to the shared base tab page, then
 * builds this page's compiled XAML.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Xaml;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketPlanScheduledTabPage : BaseMarketTabContentPage<MarketPlanScheduledTabViewModel>
{
	public MarketPlanScheduledTabPage(MarketPlanScheduledTabViewModel viewModel, ILogger<MarketPlanScheduledTabPage> logger, MarketPlanScheduledFilterBottomSheet filterBottomSheet)
		: base(viewModel, logger, filterBottomSheet)
	{
		// Runs after the base constructor, so base setup precedes layout creation.
		InitializeComponent();
	}
}

/*
 * Builds a compiled XAML page whose view model type is fixed through its generic base page.
 */
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Core;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketPlanAllTabPage : BaseMarketTabContentPage<MarketPlanAllTabViewModel>
{
	public MarketPlanAllTabPage()
	{
		// Loads the compiled XAML, so named elements exist only after this call.
		InitializeComponent();
    }
}

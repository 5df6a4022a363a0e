/*
 * Code-behind for the market home tab page, whose generic base page is typed on
 * MarketHomeTabViewModel.
 */
using OblaDor.Maui.ViewModels;
using Microsoft.Maui.Controls.Xaml;




namespace OblaDor.Maui.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
    {
		public MarketHomeTabPage()
		{
			// Builds the compiled XAML, so named elements exist only after this call.
			InitializeComponent();
		}
	}
}

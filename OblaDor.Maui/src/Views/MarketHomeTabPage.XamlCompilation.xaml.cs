using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
}

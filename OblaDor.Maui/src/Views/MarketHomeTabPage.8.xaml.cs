using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class MarketHomeTabPage(MarketHomeTabViewModel viewModel, ILogger<MarketHomeTabPage> logger) : BaseMarketTabContentPage<MarketHomeTabViewModel>(viewModel, logger)
{
}

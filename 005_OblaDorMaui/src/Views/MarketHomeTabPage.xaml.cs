using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{

	public MarketHomeTabPage(MarketHomeTabViewModel marketHomeViewModel,
		IAppNavigation appNavigation, IExceptionHandlerService exceptionHandlerService,
		ILogger<MarketHomeTabPage> logger)
		: base(marketHomeViewModel, appNavigation, exceptionHandlerService, logger)
	{
		// Builds the XAML tree, so PullToRefresh exists only after this call.
		InitializeComponent();
	}

    private void Button_OnTryAgainClicked(object sender, EventArgs e)
    {
        // Restarting pull-to-refresh reloads the content through the same path as a manual pull,
        // so retry needs no separate load logic.
        PullToRefresh.StartRefreshing();
    }
}

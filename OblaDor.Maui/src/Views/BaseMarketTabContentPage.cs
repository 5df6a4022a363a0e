/*
 * When the injected app navigation raises LeavingMarket, the tab page trims its own navigation
 * stack back to its root page.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public abstract class BaseMarketTabContentPage<TViewModel> : BaseMarketContentPage<TViewModel>
    where TViewModel : BaseMarketTabViewModel
{
	protected BaseMarketTabContentPage(TViewModel baseMarketTabViewModel, IAppNavigation appNavigation, IExceptionHandlerService exceptionHandlerService, ILogger<BaseMarketTabContentPage<TViewModel>> logger) : base(baseMarketTabViewModel, exceptionHandlerService, logger)
	{
        appNavigation.LeavingMarket += AppService_LeavingMarket;
    }

    private void AppService_LeavingMarket(LeavingMarketEventArgs args)
    {
        var stack = Navigation.NavigationStack;
        // Walks from the top down to index 1, keeping index 0, the root. With Count 3, index 2 is
        // removed first, then index 1.
        for (int i = stack.Count - 1; i >= 1; i--)
        {
            Navigation.RemovePage(stack[i]);
        }
    }
}

/*
 * Narrows the page base to market page models and passes its constructor arguments straight
 * through, adding no behaviour of its own.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Xaml;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract class BaseMarketContentPage<TBaseMarketPageModel> : BaseContentPage<TBaseMarketPageModel>
    where TBaseMarketPageModel : BaseMarketPageModel
{
	protected BaseMarketContentPage(TBaseMarketPageModel baseMarketViewModel, IExceptionHandlerService exceptionHandlerService, ILogger<BaseContentPage<TBaseMarketPageModel>> logger) : base(baseMarketViewModel, exceptionHandlerService, logger)
	{
	}
}

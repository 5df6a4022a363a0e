/*
 * Page model that adds no behaviour of its own to BaseMarketPageModel. Its constructor passes all
 * nine injected services straight to the base constructor and does nothing else. All state,
 * navigation and lifecycle handling therefore comes from the base class. Any change to the base
 * constructor's parameters must be mirrored here.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels
{
    /// <summary>
    /// Declares ITransientViewModel and IDisposable but defines no members. Disposal therefore
    /// relies on what BaseMarketPageModel provides.
    /// </summary>
    public class ProductScanningHowToPageViewModel : BaseMarketPageModel, ITransientViewModel, IDisposable
    {
        public ProductScanningHowToPageViewModel(ILogger<ProductScanningHowToPageViewModel> logger,
                                                IDataSourceManager dataSourceManager,
                                                IAlertService alertService,
                                                IAppStateManager appStateManager,
                                                IAppNavigation appNavigation,
                                                ILiveService liveService,
                                                IMarketService marketService,
                                                IExceptionHandlerService exceptionHandlerService,
                                                ISyncService syncService) : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
        {
        }

    }
}

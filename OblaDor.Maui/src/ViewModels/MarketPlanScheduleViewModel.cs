/*
 * A view model with no members of its own: its constructor takes ten services and passes each one
 * unchanged to MarketPlanScheduleBaseModel, so all of its behaviour comes from that base class.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;
public class MarketPlanScheduleViewModel : MarketPlanScheduleBaseModel, ITransientViewModel
{
	/// <summary>
	/// The arguments are passed to the base constructor by position, so this parameter order must
	/// match the base constructor's order.
	/// </summary>
	public MarketPlanScheduleViewModel(ILogger<MarketPlanScheduleViewModel> logger, IDataSourceManager dataSourceManager, IAlertService alertService, 
		IAppStateManager appStateManager, IAppNavigation appNavigation, ILiveService liveService, IMarketService marketService,
		     IMarketPlanService marketPlanService, IExceptionHandlerService exceptionHandlerService, ISyncService syncService)
        : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, marketPlanService, exceptionHandlerService, syncService)
    {
    }
}

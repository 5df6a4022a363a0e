/*
 * Closes the generic BaseResultPageModel over MarketPlanSortType and adds nothing else; its
 * constructor only forwards the logger, data source manager and alert service to the base.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;
public class MarketPlanSortSelectorViewModel : BaseResultPageModel<MarketPlanSortType>, ITransientViewModel
{
    public MarketPlanSortSelectorViewModel(ILogger<MarketPlanSortSelectorViewModel> logger, IDataSourceManager dataSourceManager, IAlertService alertService) : base(logger, dataSourceManager, alertService)
    {
    }
}

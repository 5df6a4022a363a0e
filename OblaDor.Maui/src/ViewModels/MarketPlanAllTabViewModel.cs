/*
 * View model for a market-plans tab that reuses all of MarketPlansBaseModel's behaviour, adding
 * only a visible-by-default search/sort flag and turning on RefreshCollectionsOnMarketIdChanged.
 */
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Application.Common;

namespace OblaDor.Maui.ViewModels
{
    public partial class MarketPlanAllTabViewModel : MarketPlansBaseModel
    {
        /// <summary>
        /// The toolkit generates an observable IsSearchSortVisible property from this field, so
        /// bound views update when it changes; it starts true.
        /// </summary>
        [ObservableProperty] bool isSearchSortVisible = true;

        /// <summary>
        /// Every injected service is passed unchanged to the base constructor.
        /// </summary>
        public MarketPlanAllTabViewModel(
            ILogger<MarketPlanAllTabViewModel> logger,
              IDataSourceManager dataSourceManager, IAlertService alertService,
            IAppStateManager appStateManager, IAppNavigation appNavigation,
            ILiveService liveService, IMarketService marketService, IMarketPlanService marketPlanService
            , IExceptionHandlerService exceptionHandlerService, IBrandService brandService
            , ISyncService syncService)
            : base(logger, dataSourceManager, alertService,  appStateManager, appNavigation,  liveService,  marketService, marketPlanService, exceptionHandlerService, brandService, syncService)
        {
            // This runs after the base constructor, so it replaces any value the base set for this
            // flag.
            RefreshCollectionsOnMarketIdChanged = true;
        }


    }
}

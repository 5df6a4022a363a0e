/*
 * Shows the market's More tab as content blocks for the MoreTab area and keeps their live queries
 * in step with the market id and app lifecycle. A market id change refreshes the content-block
 * query and logo, or disposes the plan item cards and content blocks when the id is cleared.
 * Pausing unsubscribes both collections' live queries and resuming refreshes the content-block
 * query, each before the base handler runs.
 */
using System;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels
{
    public class MarketMoreTabViewModel : BaseMarketContentBlocksTabViewModel
    {
        #region Base Properties

        /// <summary>
        /// Selects which area's content blocks the base class loads for this tab.
        /// </summary>
        protected override MarketContentBlockArea Area => MarketContentBlockArea.MoreTab;

        #endregion

        public MarketMoreTabViewModel(
            ILogger<MarketMoreTabViewModel> logger,
            IDataSourceManager dataSourceManager,
            IAlertService alertService,
            IAppStateManager appStateManager,
            IAppNavigation appNavigation,
            IMarketService marketService,
            Core.Services.IExceptionHandlerService exceptionHandlerService,
            IMarketPlanService marketPlanService,
            ILiveService liveService,
            IMarketContentBlockService marketContentBlockService,
            IBrandService brandService,
            ISyncService syncService)
            : base(
                logger,
                dataSourceManager,
                alertService,
                appStateManager,
                appNavigation,
                marketService,
                exceptionHandlerService,
                marketPlanService,
                liveService,
                marketContentBlockService,
                brandService,
                syncService)
        {
        }

        #region Callbacks

        /// <summary>
        /// Gets called when the market id gets set.
        /// </summary>
        protected override void OnMarketIdChanged()
        {
            base.OnMarketIdChanged();

            // Update market content blocks.
            if (this.Id != null)
            {
                this.RefreshMarketContentBlocksQuery();

                // Parse market logo ID.
                this.UpdateMarketLogoUrl();
            }
            else
            {
                // With no market, both collections are disposed rather than left holding the
                // previous market's items.
                this.DisposeMarketPlanItemCards();
                this.DisposeMarketContentBlocks();
            }
        }

        #endregion

        #region Lifecycle Callbacks

        /// <summary>
        /// Each cast throws InvalidCastException if a collection does not implement
        /// IObservableDisposableCollection, while a null collection simply skips the Unsubscribe
        /// call.
        /// </summary>
        protected override void OnPausing(object sender, EventArgs e)
        {
            // Dynamic Query Change: Close live queries.
            ((IObservableDisposableCollection)this.MarketPlanItemCards)?.Unsubscribe();
            ((IObservableDisposableCollection)this.MarketContentBlocks)?.Unsubscribe();

            base.OnPausing(sender, e);
        }

        /// <summary>
        /// Refreshes the content-block query the same way a market id change does.
        /// </summary>
        protected override void OnResumed(object sender, EventArgs e)
        {
            // Dynamic Query Change: Refresh live queries.
            this.RefreshMarketContentBlocksQuery();

            base.OnResumed(sender, e);
        }

        #endregion
    }
}

/*
 * Tab page that keeps one swipe row in focus: starting a swipe animates the previously swiped row
 * closed and remembers the new one, and tapping mark-as-visited closes the remembered row.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Services;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views
{
    public partial class MarketPlanScheduledTabPage : BaseMarketTabContentPage<MarketPlanScheduledTabViewModel>
    {
        /// <summary>
        /// Last SwipeView whose swipe started, shared by both handlers; null until the first swipe
        /// and still set after being closed.
        /// </summary>
        SwipeView openSwipeView;
        public MarketPlanScheduledTabPage(MarketPlanScheduledTabViewModel marketPlanScheduledTabViewModel, IAppNavigation appNavigation, IExceptionHandlerService exceptionHandlerService, ILogger<MarketPlanScheduledTabPage> logger)
        : base(marketPlanScheduledTabViewModel, appNavigation, exceptionHandlerService, logger)
        {
            InitializeComponent();
        }

        private void SwipeView_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            // The reference check skips closing when the same row is swiped again.
            if (openSwipeView != null && openSwipeView != (SwipeView)sender)
            {
                openSwipeView.Close(true);
            }

            openSwipeView = (SwipeView)sender;
        }

        private void MarkAsVisited_Tapped(object sender, TappedEventArgs e)
        {            
            // Before any swipe this is null, so the tap closes nothing.
            if (openSwipeView != null)
            {
                openSwipeView.Close(true);
            }            
        }
    }
}

/*
 * When a row starts swiping, the previously swiped row is closed and the new one is remembered;
 * tapping mark as visited closes the remembered row.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;

namespace OblaDor.Maui.Views;

public partial class MarketPlanAllTabPage : BaseMarketTabContentPage<MarketPlanAllTabViewModel>
{
    /// <summary>
    /// Null until the first swipe and never cleared, so it may point to a row that is already
    /// closed.
    /// </summary>
    private SwipeView openSwipeView;

    public MarketPlanAllTabPage(MarketPlanAllTabViewModel marketPlanAllTabViewModel,
    IAppNavigation appNavigation, IExceptionHandlerService exceptionHandlerService,
    ILogger<MarketPlanAllTabPage> logger)
        : base(marketPlanAllTabViewModel, appNavigation, exceptionHandlerService, logger)
    {
        InitializeComponent();
    }

    private void SwipeView_SwipeStarted(object sender, SwipeStartedEventArgs e)
    {
        // Skipping the sender keeps the row being swiped right now from closing itself.
        if (openSwipeView is not null && openSwipeView != sender)
        {
            openSwipeView.Close();
        }

        openSwipeView = (SwipeView)sender;
    }

    void MarkAsVisited_Tapped(object sender, TappedEventArgs e)
    {
        if (openSwipeView is not null)
        {
            openSwipeView.Close();
        }
    }
}

/*
 * Code-behind for a market plan tab that keeps only one swipe row open and drives the view model's
 * Searching flag from the search bar. A swipe start closes any other open row and records the new
 * one, which a mark-as-visited tap then closes. Search focus sets Searching; cancel or the search
 * button unfocuses, hides the keyboard and clears it.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Extensions.Logging;
using System.Threading;

namespace OblaDor.Maui.Views;

public partial class MarketPlanTabPage : BaseMarketTabContentPage<MarketPlanTabViewModel>
{
    /// <summary>
    /// Row whose swipe began last; closing it does not clear this reference.
    /// </summary>
    SwipeView openSwipeView;

    public MarketPlanTabPage(MarketPlanTabViewModel marketPlanTabViewModel, IAppNavigation appNavigation, IExceptionHandlerService exceptionHandlerService
       , ILogger<MarketPlanTabPage> logger) : base(marketPlanTabViewModel, appNavigation, exceptionHandlerService, logger)
    {
        InitializeComponent();
    }

    void SwipeView_SwipeStarted(object sender, SwipeStartedEventArgs e)
    {
        // A second swipe on the same row leaves it open, and only a different row is closed with
        // animation.
        if(openSwipeView is not null && openSwipeView != (SwipeView)sender)
        {
            openSwipeView.Close(true);
        }

        openSwipeView = (SwipeView)sender;
    }

    void MarkAsVisited_Tapped(object sender, TappedEventArgs e)
    {
        // Stays null until the first swipe, so a tap before any swipe closes nothing.
        if(openSwipeView is not null)
        {
            openSwipeView.Close(true);
        }
    }

    void PlanSearchBar_Focused(object sender, Microsoft.Maui.Controls.FocusEventArgs e)
    {
        ViewModel.Searching = true;
    }

    void CancelSearch_Clicked(object sender, System.EventArgs e)
    {
        PlanSearchBar.Unfocus();
        PlanSearchBar.HideKeyboardAsync(CancellationToken.None);

        // Unlike the search button handler, cancelling also empties the query text.
        PlanSearchBar.Text = string.Empty;

        ViewModel.Searching = false;
    }

    private void PlanSearchBar_SearchButtonPressed(object sender, System.EventArgs e)
    {
        PlanSearchBar.Unfocus();
        PlanSearchBar.HideKeyboardAsync(CancellationToken.None);

        ViewModel.Searching = false;
    }
}

using OblaDor.Maui.Models;
using MediatR;
using Syncfusion.Maui.Toolkit.Carousel;

namespace OblaDor.Maui.Views;

public partial class MarketPlanScheduledItemTemplate
{
    public MarketPlanScheduledItemTemplate()
    {
        // Builds the swipe card from its XAML; the card binds to a MarketPlanItemCard.
        this.InitializeComponent();
    }

    /// <summary>
    /// The card's SwipeView once a swipe on it has started; stays null until then.
    /// </summary>
    private SwipeView openSwipeView;

    private void SwipeView_SwipeStarted(object sender, SwipeStartedEventArgs e)
    {
        openSwipeView = (SwipeView)sender;
    }

    private void MarkAsVisited_Tapped(object sender, TappedEventArgs e)
    {
        // The command marks the item as visited; the swipe actions are closed so the card shows
        // its new state.
        if (openSwipeView != null)
        {
            openSwipeView.Close(true);
        }
    }
}

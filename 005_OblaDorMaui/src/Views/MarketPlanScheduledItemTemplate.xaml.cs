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
}

/*
 * Drawer page for extra market-plan actions that closes itself when the confirm button is clicked
 * or when its view model reports a deleted item.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class MarketPlanMoreActionsPage : Drawer<MarketPlanMoreActionsViewModel>
{
    public MarketPlanMoreActionsPage(MarketPlanMoreActionsViewModel marketPlanMoreActionsViewModel, IExceptionHandlerService exceptionHandlerService, IAppNavigation appNavigation, ILogger<MarketPlanMoreActionsPage> logger) : base(marketPlanMoreActionsViewModel, exceptionHandlerService, appNavigation, logger)
    {
        InitializeComponent();
        // Subscribing here lets a deletion finished in the view model close the drawer without the
        // view model referencing the page.
        marketPlanMoreActionsViewModel.OnItemDeleted += MarketPlanMoreActionsViewModel_OnItemDeleted;
    }

    private async void ConfirmButton_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }

    private async void MarketPlanMoreActionsViewModel_OnItemDeleted()
    {
        await CloseAsync();
    }
}

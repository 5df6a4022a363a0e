/*
 * Drawer view for picking a market plan sort: when a radio button becomes checked with a sort
 * other than the view model's initial one, it closes the drawer and hands that sort to the view
 * model's result callback.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics.Text;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketPlanSortSelector : Drawer<MarketPlanSortSelectorViewModel>
{
    public MarketPlanSortSelector(
        MarketPlanSortSelectorViewModel marketPlanSortSelectorViewModel,
        IExceptionHandlerService exceptionHandlerService,
        IAppNavigation appNavigation,
        ILogger<MarketPlanSortSelector> logger) : base(marketPlanSortSelectorViewModel, exceptionHandlerService, appNavigation, logger)
    {
        InitializeComponent();
    }

    private async void RadioButton_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // Each radio button's Value must hold a MarketPlanSortType, or this cast throws.
        MarketPlanSortType newSortType = (MarketPlanSortType)((RadioButton)sender).Value;

        // The event also fires for the button being unchecked; only the newly checked one
        // proceeds.
        if (e.Value && newSortType != ViewModel.InitialValue)
        {
            await CloseAsync();
            // Runs after the close finishes and is skipped when no callback is set.
            ViewModel.ResultAction?.Invoke(newSortType);
        }
    }
}

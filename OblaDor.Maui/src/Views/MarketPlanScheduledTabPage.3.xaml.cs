/*
 * Binds the page's child views to its view model and forwards sort-selector and add-order gestures
 * to view-model commands.
 */
using OblaDor.Maui.Renderers;
using OblaDor.Maui.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketPlanScheduledTabPage : BaseMarketTabContentPage<MarketPlanScheduledTabViewModel>
{
    public MarketPlanScheduledTabPage()
	{
		InitializeComponent();
	}

    protected override void InitModels()
    {
        // When ViewModel is null, ScheduleDays is assigned null; the timeslots view also gets the
        // page's outer scroll view.
        timeslots.ScheduleDays = ViewModel?.ScheduleDays ?? null!;
        timeslots.HorizontalScroll = scrollAll;

        mainContent.BindingContext = ViewModel;
        cvActiveMarketOrders.BindingContext = ViewModel;
        // The unscheduled-orders list binds to the nested view model, while the other controls
        // bind to the page view model itself.
        cvUnscheduledMarketOrders.BindingContext = ViewModel.UnscheduledOrdersViewModel;
        svSortTypes.BindingContext = ViewModel;
        picker.BindingContext = ViewModel;
        cvRemovedItems.BindingContext = ViewModel;
    }

    protected override void OnSortTypeSelectorPressed(object sender, PointerEventArgs e)
    {
        ViewModel?.ShowSortTypeSelectorCommand.Execute(null);
    }

    protected override void OnActiveMarketOrderAddPressed(object sender, TappedEventArgs e)
    {
        // The add command runs only when CanExecute allows it, unlike the sort-selector command.
        if (ViewModel.AddToPlanCommand.CanExecute(null))
            ViewModel.AddToPlanCommand.Execute(null);
    }
}

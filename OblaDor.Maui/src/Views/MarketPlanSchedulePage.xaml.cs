/*
 * Shows the market plan schedule as a drawer page bound to its view model, and closes the drawer
 * when the confirm button is clicked.
 */
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class MarketPlanSchedulePage : Drawer<MarketPlanScheduleViewModel>
{
	public MarketPlanSchedulePage(
		MarketPlanScheduleViewModel marketPlanScheduleViewModel,
		IExceptionHandlerService exceptionHandlerService,
		IAppNavigation appNavigation,
		ILogger<MarketPlanSchedulePage> logger)
		: base(marketPlanScheduleViewModel, exceptionHandlerService, appNavigation, logger)
	{
		InitializeComponent();
	}

	/// <summary>
	/// Declared async void because a click handler must match the EventHandler signature.
	/// </summary>
	private async void ConfirmButton_Clicked(object sender, EventArgs e)
	{
		// Confirming does nothing here but close the drawer.
		await CloseAsync();
	}
}

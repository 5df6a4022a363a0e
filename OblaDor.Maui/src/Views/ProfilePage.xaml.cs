/*
 * Profile drawer page whose tap handlers close the drawer and then call a view model action,
 * either opening Scan and Go or showing upcoming markets.
 */
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class ProfilePage : Drawer<ProfileViewModel>
{
	public ProfilePage(ProfileViewModel profileViewModel, Core.Services.IExceptionHandlerService exceptionHandlerService, IAppNavigation appNavigation, ILogger<ProfilePage> logger) 
	: base(profileViewModel, exceptionHandlerService, appNavigation, logger)
	{
		InitializeComponent();
	}

	private async void ScanAndGo_Tapped(object sender, TappedEventArgs e)
    {
		// Awaiting the close first means the view model call runs only after closing finishes;
		// async void fits the tap event handler signature.
		await CloseAsync();
        ViewModel.OpenScanAndGo();
    }

	private async void UpcomingMarkets_Tapped(object sender, TappedEventArgs e)
    {
		// Same close-then-act order as the Scan and Go handler.
		await CloseAsync();
        ViewModel.UpcomingMarkets();
    }
} // End of Class ProfilePage

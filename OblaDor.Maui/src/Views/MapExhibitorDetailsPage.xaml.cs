/*
 * Shows a map exhibitor's details in a drawer and reports which button the user pressed through
 * the view model's ResultAction, as a flag plus an optional id.
 */
using OblaDor.Maui.Controls;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views
{
    public partial class MapExhibitorDetailsPage : Drawer<MapExhibitorDetailsViewModel>
    {
        public MapExhibitorDetailsPage(
            MapExhibitorDetailsViewModel mapExhibitorDetailsViewModel,
            IExceptionHandlerService exceptionHandlerService,
            IAppNavigation appNavigation,
            ILogger<MapExhibitorDetailsPage> logger)
            : base(mapExhibitorDetailsViewModel, exceptionHandlerService, appNavigation, logger)
        {
            InitializeComponent();
        }

        private async void Directions_Clicked(object sender, EventArgs e)
        {
            await CloseAsync();
            // Runs only after CloseAsync completes, so the drawer is already closed when the
            // (true, null) result goes out.
            ViewModel.ResultAction?.Invoke((true, null));
        }

        private async void ShowroomDetails_Clicked(object sender, EventArgs e)
        {
            // Unlike Directions, this leaves the drawer open and reports false with the
            // exhibitor's id.
            ViewModel.ResultAction?.Invoke((false, ViewModel.ExhibitorDetails.Id));
        }
    }
}

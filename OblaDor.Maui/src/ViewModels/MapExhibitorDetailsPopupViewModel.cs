/*
 * Shows one map exhibitor's details from MapPopupModel in a popup and hands user actions back to
 * that model's map control. The directions command first closes the popup, then asks the map
 * control for directions. The tap handler forwards to the map picker. MapPopupModel must be
 * assigned before either handler runs, and each handler skips its call when MapControl is null.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Identity;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;
public partial class MapExhibitorDetailsPopupViewModel : BasePopupViewModel
{
    private readonly IIdentityService identityService;

    /// <summary>
    /// The toolkit generates a public MapPopupModel property from this field and raises change
    /// notification when it is set.
    /// </summary>
    [ObservableProperty]
    private MapExhibitorPopupModel mapPopupModel;

    private readonly IPopupService popupService;

    public RelayCommand DirectionsButtonCommand { get; set; }

    public MapExhibitorDetailsPopupViewModel(
        ILogger<MapExhibitorDetailsPopupViewModel> logger,
        IIdentityService identityService,
        IAppStateManager appStateManager,
        IPopupService popupService,
        IAlertService alertService) :
        base(appStateManager, alertService, logger)
    {
        Title = "Details";
        this.identityService = identityService;

        this.popupService = popupService;

        DirectionsButtonCommand = new RelayCommand(OnDirections);
    }

    private void OnDirections()
    {
        // The popup is closed before directions are requested, so the map is no longer covered by
        // it.
        popupService.ClosePopup(null);
        if (MapPopupModel.MapControl is not null)
            MapPopupModel.MapControl.OnRequestDirections(null);
    }

    private void OnTapped()
    {
        if (MapPopupModel.MapControl is not null)
            MapPopupModel.MapControl.OnMapPickerClicked();
    }
}

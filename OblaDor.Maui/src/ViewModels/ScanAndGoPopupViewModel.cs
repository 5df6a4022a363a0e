/*
 * Backs the Scan & Go popup: the constructor loads the current user's item for the selected market
 * from the repository into the bound model, and Register opens that market's registration link
 * through the system launcher.
 */
using OblaDor.Maui.Infrastructure.Data.Repositories;
using OblaDor.Maui.Models;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;

namespace OblaDor.Maui.ViewModels;

public partial class ScanAndGoPopupViewModel : BasePopupViewModel
{
    [ObservableProperty] private ScanAndGoPopupModel scanAndGoPopupModel;

    [RelayCommand]
    private async Task Register()
    {
        // Without a link, for example when no market data was loaded, the command returns without
        // calling the launcher.
        if (string.IsNullOrEmpty(ScanAndGoPopupModel?.RegistrationLink))
            return;

        await Launcher.OpenAsync(ScanAndGoPopupModel.RegistrationLink);
    }

    public ScanAndGoPopupViewModel(IAppStateManager appStateManager, IMarketRepository marketRepository, 
    IAlertService alertService, ILogger<ScanAndGoPopupViewModel> logger): base(appStateManager, alertService, logger)

    {
        scanAndGoPopupModel = new ScanAndGoPopupModel();
        
        Title = "Scan & Go";

        // Requires a selected market id, since .Value throws when it is null; only the first
        // returned item is used.
        var popupModel = marketRepository.GetScanAndGoPopupItem(appStateManager.AppState.User,
                appStateManager.AppState.NavigationRoute.SelectedMarketId!.Value).FirstOrDefault();

        // When nothing is found, the model keeps its empty defaults.
        if (popupModel != null)
            scanAndGoPopupModel.Update(popupModel);
    }
}

/*
 * Backs the profile popup: it sets the title and exposes a generated LogOutCommand that forwards
 * to the identity service's logout.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Identity;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

public partial class ProfilePopupViewModel : BasePopupViewModel
{
    private readonly IIdentityService identityService;

    /// <summary>
    /// Because the method takes a CancellationToken, the generated async command passes its own
    /// token, so logout can be cancelled while pending.
    /// </summary>
    [RelayCommand]
    private async Task LogOut(CancellationToken cancellationToken)
    {
        await identityService.LogoutAsync(cancellationToken);
    }

    public ProfilePopupViewModel(ILogger<ProfilePopupViewModel> logger, IIdentityService identityService, IAppStateManager appStateManager, IAlertService alertService)
    : base(appStateManager, alertService, logger)
    {
        Title = "Profile";
        this.identityService = identityService;
    }
}

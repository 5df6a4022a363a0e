/*
 * Holds what each popup view model shares: the app state manager, the alert service, a logger and
 * a bindable Title. Its two commands trace-log the popup's opening and closing under that title.
 * The popup event args are accepted as command parameters but are not read.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Base of popup view models (Views/BasePopup), which runs OpenedCommand and ClosedCommand with the
/// popup's event args.
/// </summary>
public abstract partial class BasePopupViewModel : BaseViewModel
{
    protected readonly IAppStateManager appStateManager;
    protected readonly IAlertService alertService;

    /// <summary>
    /// Empty by default, so a popup that never sets it logs an empty title.
    /// </summary>
    [ObservableProperty]
    private string title = string.Empty;

    protected BasePopupViewModel(IAppStateManager appStateManager, IAlertService alertService, ILogger logger)
    {
        this.appStateManager = appStateManager;
        this.alertService = alertService;
        Logger = logger;
    }

    protected ILogger Logger { get; }

    [RelayCommand]
    private void Opened(PopupOpenedEventArgs e) => Logger.LogTrace("Popup {Title} opened", Title);

    [RelayCommand]
    private void Closed(PopupClosedEventArgs e) => Logger.LogTrace("Popup {Title} closed", Title);
}

using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Base of the market tab page models: the fake tab bar (SelectedTab, TabTappedCommand) and the title
/// bar's back and Scan &amp; Go buttons.
/// </summary>
public abstract partial class BaseMarketTabViewModel : BaseMarketPageModel
{
    [ObservableProperty]
    private TabType selectedTab;

    protected BaseMarketTabViewModel(ILogger logger, IDataSourceManager dataSourceManager, IAlertService alertService,
        IAppStateManager appStateManager, IAppNavigation appNavigation, ILiveService liveService,
        IMarketService marketService, IExceptionHandlerService exceptionHandlerService, ISyncService syncService)
        : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService,
            exceptionHandlerService, syncService)
    {
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);

        // The route of a tab (or of a page pushed on it) starts with the tab's route.
        if (appStateManager.AppState?.NavigationRoute.SelectedTab is { } tabType)
        {
            SelectedTab = tabType;
        }
    }

    [RelayCommand]
    private void TabTapped(TabType tabType) => appNavigation.SwitchTabs(tabType);

    [RelayCommand]
    private void Back() => appNavigation.LeaveMarket();

    [RelayCommand]
    private void ShowScanAndGo() => appNavigation.Push<ScanAndGoViewModel>();
}

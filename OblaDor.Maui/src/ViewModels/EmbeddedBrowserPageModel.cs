/*
 * Supplies an embedded browser page with the address to show. On first appearance it takes the
 * "Uri" route parameter from app state, unescapes it and stores it in Url for bound views.
 */
using Microsoft.Extensions.Logging;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Application.Interfaces.Services;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Core.Services;

namespace OblaDor.Maui.ViewModels;
public partial class EmbeddedBrowserPageModel : BaseMarketPageModel, ITransientViewModel
{
    /// <summary>
    /// The toolkit generates a public Url property from this field that raises change
    /// notifications.
    /// </summary>
    [ObservableProperty]
    private string _url;

    public EmbeddedBrowserPageModel(
            ILogger<EmbeddedBrowserPageModel> logger,
            IDataSourceManager dataSourceManager,
            IAlertService alertService,
            IAppStateManager appStateManager,
            IAppNavigation appNavigation,
            ILiveService liveService,
            IMarketService marketService,
            IExceptionHandlerService exceptionHandlerService,
            ISyncService syncService)  : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
    {}


    public override Task OnAppearing(bool firstAppearing)
    {
        // Later appearances, a missing key or a non-string value leave Url unchanged.
        if (firstAppearing && appStateManager.AppState != null && appStateManager.AppState.NavigationRoute.RouteParameters.TryGetValue("Uri", out var uri))
        {
            if (uri is string uriString)
            {
                Url = Uri.UnescapeDataString(uriString);
            }
        }
        // The base handler runs whether or not Url was set.
        return base.OnAppearing(firstAppearing);
    }

    /// <summary>
    /// Generates BackButtonCommand for view binding.
    /// </summary>
    [RelayCommand]
    private void BackButton()
    {
        appNavigation.Pop();
    }
}

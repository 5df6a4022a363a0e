using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Xaml;
namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{
    /// <summary>
    /// The view model, navigation, exception handler and logger are handed straight to the base
    /// page, so this page keeps no references of its own.
    /// </summary>
    public MarketMoreTabPage(MarketMoreTabViewModel marketMoreTabViewModel, IAppNavigation appNavigation,
        Core.Services.IExceptionHandlerService exceptionHandlerService, ILogger<MarketMoreTabPage> logger) : base(
        marketMoreTabViewModel, appNavigation, exceptionHandlerService, logger)
    {
        // Loads the compiled layout; named elements from the XAML stay null until this call.
        InitializeComponent();
    }
}

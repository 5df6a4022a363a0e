using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

/// <summary>
/// Scan &amp; Go page UI.Views
/// </summary>
public partial class ScanAndGoPage : Drawer<ScanAndGoViewModel>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="scanAndGoViewModel"></param>
    /// <param name="exceptionHandlerService"></param>
    /// <param name="appNavigation"></param>
    /// <param name="logger"></param>
    public ScanAndGoPage(ScanAndGoViewModel scanAndGoViewModel,
        IExceptionHandlerService exceptionHandlerService, IAppNavigation appNavigation, ILogger<ScanAndGoPage> logger)
        : base(scanAndGoViewModel, exceptionHandlerService, appNavigation, logger)
    {
        // Builds the XAML layout, which swaps between the QR code view and the register prompt,
        // and sets the drawer color, based on ScanAndGoModel.IsUserRegistered.
        InitializeComponent();
    }
}

/*
 * Page for exploring lines that hands its view model, exception handler and logger to the shared
 * base page, then builds its XAML layout.
 */
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class ExploreLinesPage : BaseContentPage<ExploreLinesViewModel>
{
    public ExploreLinesPage(ExploreLinesViewModel viewModel, IExceptionHandlerService exceptionHandlerService, ILogger<ExploreLinesPage> logger)
        : base(viewModel, exceptionHandlerService, logger)
    {
        // Builds the XAML-defined controls, which happens after the base constructor has already
        // received the injected services.
        InitializeComponent();
    }
}

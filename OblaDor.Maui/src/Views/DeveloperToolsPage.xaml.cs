/*
 * Code-behind for a XAML page that passes its page model, exception handler and logger to the base
 * page, then loads its compiled layout.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DeveloperToolsPage : BaseContentPage<DeveloperToolsPageModel>
{
    public DeveloperToolsPage(DeveloperToolsPageModel developerToolsPageModel, IExceptionHandlerService exceptionHandlerService, ILogger<DeveloperToolsPage> logger) : base(developerToolsPageModel, exceptionHandlerService, logger)
    {
        // Builds the controls declared in the page's XAML; without this call the page shows
        // nothing.
        InitializeComponent();
    }
}

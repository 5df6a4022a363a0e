/*
 * Startup page that binds its compiled XAML layout to a StartupPageModel, handing the model,
 * exception handler and logger to the shared base page.
 */
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Xaml;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StartupPage : BaseContentPage<StartupPageModel>
{
    public StartupPage(StartupPageModel startupViewModel, Core.Services.IExceptionHandlerService exceptionHandlerService, ILogger<StartupPage> logger)
        : base(startupViewModel, exceptionHandlerService, logger)
    {
        // Runs after the base constructor, so the layout is built once the base page holds its
        // dependencies.
        InitializeComponent();
    }
}

/*
 * Page code-behind that passes its injected view model, exception handler and logger to the
 * generic base page.
 */
namespace OblaDor.Maui.Views;

using Core.Services;
using Microsoft.Extensions.Logging;
using ViewModels;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LandingPage : BaseContentPage<LandingPageModel>
{
    public LandingPage(LandingPageModel landingViewModel, IExceptionHandlerService exceptionHandlerService, ILogger<LandingPage> logger) : base(landingViewModel, exceptionHandlerService, logger)
    {
        // Builds the controls declared in the page's XAML, after the base constructor has run.
        InitializeComponent();
    }
}

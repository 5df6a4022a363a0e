/*
 * Code-behind for the saved-products page, which hands its view model, exception handler and
 * logger to the shared generic base page.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Converters;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Helpers;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class SavedProductsPage : BaseContentPage<SavedProductPageViewModel>
{
    public SavedProductsPage(
        SavedProductPageViewModel model,
        IExceptionHandlerService exceptionHandlerService,
        ILogger<SavedProductsPage> logger)
        : base(model, exceptionHandlerService, logger)
    {
        // Builds the controls declared in the page's XAML, after the base constructor has already
        // received the view model.
        this.InitializeComponent();
    }
}

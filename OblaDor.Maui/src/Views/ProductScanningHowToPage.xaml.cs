/*
 * Page whose constructor passes its view model, exception handler and logger to the generic base
 * page, then builds its XAML-defined content.
 */
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class ProductScanningHowToPage : BaseContentPage<ProductScanningHowToPageViewModel>
{
    public ProductScanningHowToPage(ProductScanningHowToPageViewModel model, IExceptionHandlerService exceptionHandlerService, ILogger<ProductScanningHowToPage> logger) : base(model, exceptionHandlerService, logger)
    {
        // Creates the controls declared in the page's XAML; without this call the page shows none
        // of them.
        InitializeComponent();
    }
}

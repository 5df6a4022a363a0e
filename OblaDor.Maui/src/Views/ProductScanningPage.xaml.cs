/*
 * Builds the scanning page by passing its view model, exception handler and logger to the base
 * page, then loading its XAML.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;

using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class ProductScanningPage : BaseContentPage<ProductScanningPageViewModel>
{
    public ProductScanningPage(ProductScanningPageViewModel model, IExceptionHandlerService exceptionHandlerService, ILogger<ProductScanningPage> logger)
        : base(model, exceptionHandlerService, logger)
    {
        // The base constructor has already run, so the XAML loads after the base page's setup.
        InitializeComponent();
    }
}

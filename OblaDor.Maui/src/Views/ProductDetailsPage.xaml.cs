/*
 * Product-details page that passes its injected view model, exception handler and logger to the
 * shared base page.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views
{
    public partial class ProductDetailsPage : BaseContentPage<ProductDetailsPageViewModel>
    {
        public ProductDetailsPage(ProductDetailsPageViewModel model, Core.Services.IExceptionHandlerService exceptionHandlerService, Microsoft.Extensions.Logging.ILogger<ProductDetailsPage> logger) : base(model, exceptionHandlerService, logger)
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}

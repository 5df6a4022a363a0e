/*
 * Page that passes its view model and services to the generic base page, then loads its XAML
 * layout.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views
{
    public partial class EmbeddedBrowserPage : BaseMarketContentPage<EmbeddedBrowserPageModel>
    {
        public EmbeddedBrowserPage(EmbeddedBrowserPageModel viewModel, IExceptionHandlerService exceptionHandlerService, ILogger<EmbeddedBrowserPage> logger) : base(viewModel, exceptionHandlerService, logger)
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}

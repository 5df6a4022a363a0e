/*
 * Code-behind for a XAML page: the constructor hands its injected page model, exception handler
 * and logger to the generic base page, then builds the markup.
 */
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class GlyphsPage : BaseContentPage<GlyphsPageModel>
{
    public GlyphsPage(GlyphsPageModel glyphsPageModel, IExceptionHandlerService exceptionHandlerService, ILogger<GlyphsPage> logger)
        : base(glyphsPageModel, exceptionHandlerService, logger)
    {
        // Creates the controls declared in the page's XAML; it runs only after the base
        // constructor has received the dependencies.
        InitializeComponent();
    }
}

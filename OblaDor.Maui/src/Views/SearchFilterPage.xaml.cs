/*
 * Page that passes its injected view model, exception handler and logger to the generic base page,
 * then builds its compiled XAML layout.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SearchFilterPage : BaseContentPage<SearchFilterViewModel>
{
	public SearchFilterPage(SearchFilterViewModel searchFilterViewModel, IExceptionHandlerService exceptionHandlerService, ILogger<SearchFilterPage> logger) : base(searchFilterViewModel, exceptionHandlerService, logger)
	{
		// Runs after the base constructor has already received the view model.
		InitializeComponent();
	}
}

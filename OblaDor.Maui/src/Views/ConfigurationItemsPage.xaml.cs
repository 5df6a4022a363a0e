/*
 * MAUI code-behind page that passes its page model, exception handler and logger to the shared
 * base page, then builds its XAML-declared controls.
 */
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class ConfigurationItemsPage : BaseContentPage<ConfigurationItemsPageModel>
{
	public ConfigurationItemsPage(ConfigurationItemsPageModel configurationItemsPageModel, IExceptionHandlerService exceptionHandlerService, ILogger<ConfigurationItemsPage> logger) : base(configurationItemsPageModel, exceptionHandlerService, logger)
	{
        // Runs after the base constructor has already received the page model.
        InitializeComponent();
	}
}

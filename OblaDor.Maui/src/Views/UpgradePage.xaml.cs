/*
 * Hands its view model, exception handler and logger to the shared base page, then builds the
 * page's XAML layout.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class UpgradePage : BaseContentPage<UpgradeViewModel>
{
	public UpgradePage(
		UpgradeViewModel vm, 
		IExceptionHandlerService exceptionHandlerService, 
		ILogger<UpgradePage> logger) : base(
        vm, 
        exceptionHandlerService, 
        logger)
	{
		// Builds the controls declared in the page's XAML, after the base constructor has run.
		InitializeComponent();
	}
}

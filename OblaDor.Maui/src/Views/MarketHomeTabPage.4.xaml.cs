/*
 * Code-behind for a tab page, typed by its base class to MarketHomeTabViewModel, whose constructor
 * only loads the page's compiled XAML.
 */
using OblaDor.Maui.Controls;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Features.Markets.Behaviours;
using OblaDor.Maui.Features.Markets.DataTemplateSelectors;
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Toolkit.Carousel;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
	public MarketHomeTabPage()
	{
		// Builds the controls declared in XAML; named elements stay null until this call returns.
		InitializeComponent();
	}
}

/*
 * Builds a data template for a big image card whose visibility, tap command and image come from
 * bindings, and declares a plan-add page that hands its dependencies to its base page.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{
	DataTemplate CreateBigImageCardTemplate()
	{
		return new DataTemplate(() =>
		{
			var cardView = new BigImageCardView();

			object? invertedBoolConverter = null;
			// The converter is looked up in page resources, then application resources; if neither
			// has it, the binding gets no converter and visibility follows the flag uninverted.
			if (!Resources.TryGetValue("InvertedBoolConverter", out invertedBoolConverter))
			{
				global::Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue("InvertedBoolConverter", out invertedBoolConverter);
			}

			cardView.SetBinding(VisualElement.IsVisibleProperty, new Binding(
				"ViewModel.HasMarketPlanItemCards",
				converter: invertedBoolConverter as IValueConverter,
				source: this));
			cardView.SetBinding(BigImageCardView.ImageCommandProperty, new Binding(
				"ViewModel.GoToUriCommand",
				source: this));
			// These bindings read the templated item's context, whereas the two above bind to the
			// page itself.
			cardView.SetBinding(BigImageCardView.ImageCommandParameterProperty, new Binding("MarketContentBlockUri"));
			cardView.SetBinding(BigImageCardView.ImageUriProperty, new Binding("ImageUri"));

			return cardView;
		});
	}
}

public class MarketPlanAddPage : BaseContentPage<MarketPlanAddPageModel>
{
	public MarketPlanAddPage(
		MarketPlanAddPageModel baseViewModel,
		IExceptionHandlerService exceptionHandlerService,
		ILogger<MarketPlanAddPage> logger) : base(baseViewModel, exceptionHandlerService, logger)
	{
	}
}

/*
 * Builds a data template for big image cards, with visibility and tap command bound to the page's
 * view model and image details bound to each item.
 */
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;

namespace OblaDor.Maui.Views;

public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
	private DataTemplate CreateBigImageCardTemplate()
	{
		return new DataTemplate(() =>
		{
			var bigImageCard = new BigImageCardView();

			// Looks the converter up in the page's resources first, then falls back to the
			// application's resources.
			var invertedBoolConverter = (IValueConverter)(this.Resources.TryGetValue("InvertedBoolConverter", out var resource)
				? resource
				: Microsoft.Maui.Controls.Application.Current?.Resources["InvertedBoolConverter"]);

			// The card shows only while the view model reports no plan item cards.
			bigImageCard.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("ViewModel.HasMarketPlanItemCards", converter: invertedBoolConverter, source: this));
			bigImageCard.SetBinding(BigImageCardView.ImageCommandProperty,
				new Binding("ViewModel.GoToUriCommand", source: this));
			// Bindings without a source resolve against each item's binding context.
			bigImageCard.SetBinding(BigImageCardView.ImageCommandParameterProperty,
				new Binding("MarketContentBlockUri"));
			bigImageCard.SetBinding(BigImageCardView.ImageUriProperty,
				new Binding("ImageUri"));

			return bigImageCard;
		});
	}
}

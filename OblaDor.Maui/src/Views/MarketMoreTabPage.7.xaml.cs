/*
 * Each market content block is shown as a big image card, and tapping its image runs the page view
 * model's navigation command with that block's URI.
 */
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{
	public MarketMoreTabPage()
	{
		InitializeComponent();

		CardTemplate = new DataTemplate(() =>
		{
			var card = new ViewsPartial.BigImageCardView();

			card.SetBinding(ViewsPartial.BigImageCardView.HeaderProperty, new Binding(nameof(MarketContentBlockModel.Header)));

			// The source is the page, because the card's own binding context is the content block,
			// which has no command.
			card.SetBinding(ViewsPartial.BigImageCardView.ImageCommandProperty, new Binding("ViewModel.GoToUriCommand", source: this));
			// The command parameter is bound per block, so each card navigates to its own URI.
			card.SetBinding(ViewsPartial.BigImageCardView.ImageCommandParameterProperty, new Binding(nameof(MarketContentBlockModel.MarketContentBlockUri)));
			card.SetBinding(ViewsPartial.BigImageCardView.ImageUriProperty, new Binding(nameof(MarketContentBlockModel.ImageUri)));

			return card;
		});
	}
}

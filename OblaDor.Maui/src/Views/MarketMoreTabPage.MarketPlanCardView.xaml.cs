/*
 * Builds a market plan card whose header, link text and call-to-action parameter come from the
 * card's own binding context, while its items and commands come from the page's view model.
 */
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewsPartial;
using Microsoft.Maui.Controls;

namespace OblaDor.Maui.Views
{
	public partial class MarketMoreTabPage : BaseMarketTabContentPage<OblaDor.Maui.ViewModels.MarketMoreTabViewModel>
	{
		private object CreateMarketPlanCardView()
		{
			MarketPlanCardView marketPlanCardView = new MarketPlanCardView();
			// Bindings without a source resolve against the card's inherited BindingContext, so
			// they fill in only when that context exposes these property names.
			marketPlanCardView.SetBinding(MarketPlanCardView.HeaderProperty, new Binding(nameof(MarketContentBlockModel.Header)));
			marketPlanCardView.SetBinding(MarketPlanCardView.UriTextProperty, new Binding(nameof(MarketContentBlockModel.UriText)));
			// With source set to this, the path resolves from the page itself and reaches its
			// ViewModel whatever the card's context is.
			marketPlanCardView.SetBinding(MarketPlanCardView.HasItemsProperty, new Binding("ViewModel.HasMarketPlanItemCards", source: this));
			marketPlanCardView.SetBinding(MarketPlanCardView.LoadDataCommandProperty, new Binding("ViewModel.LoadMarketPlanCardViewDataCommand", source: this));
			marketPlanCardView.SetBinding(MarketPlanCardView.CtaCommandProperty, new Binding("ViewModel.GoToUriCommand", source: this));
			// The command comes from the page, but its parameter is this block's URI, so each card
			// passes its own address.
			marketPlanCardView.SetBinding(MarketPlanCardView.CtaCommandParameterProperty, new Binding(nameof(MarketContentBlockModel.MarketContentBlockUri)));
			marketPlanCardView.SetBinding(MarketPlanCardView.MarketPlanItemCardsProperty, new Binding("ViewModel.MarketPlanItemCards", source: this));
			marketPlanCardView.SetBinding(MarketPlanCardView.TappedMarketPlanItemCardCommandProperty, new Binding("ViewModel.GoToExhibitorCommand", source: this));
			return marketPlanCardView;
		}
	}
}

/*
 * Provides a reusable card view whose content and behaviour come entirely from bindable
 * properties: a header, a link text, a collection of item cards, and commands for loading data, a
 * call-to-action and item taps. The view keeps no state beyond these properties, which a parent
 * page binds. Whenever the card's binding context changes, the constructor's handler runs
 * LoadDataCommand.
 */
using OblaDor.Maui.Converters;
using OblaDor.Maui.Models;
using CommunityToolkit.Maui.Core.Extensions;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace OblaDor.Maui.ViewsPartial;

public partial class MarketPlanCardView : ContentView
{
	public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
		nameof(Header),
		typeof(string),
		typeof(MarketPlanCardView));
	public string Header
	{
		get => (string)GetValue(HeaderProperty);
		set => SetValue(HeaderProperty, value);
	}

	public static readonly BindableProperty UriTextProperty = BindableProperty.Create(
	nameof(UriText),
	typeof(string),
	typeof(MarketPlanCardView));
	public string UriText
	{
		get => (string)GetValue(UriTextProperty);
		set => SetValue(UriTextProperty, value);
	}
	
	public static readonly BindableProperty LoadDataCommandProperty = BindableProperty.Create(
	nameof(LoadDataCommand),
	typeof(ICommand),
	typeof(MarketPlanCardView));
	public ICommand LoadDataCommand
	{
		get => (ICommand)GetValue(LoadDataCommandProperty);
		set => SetValue(LoadDataCommandProperty, value);
	}

	/// <summary>
	/// Defaults to true, so until a binding sets it the value reads as having items. The other
	/// properties here default to null.
	/// </summary>
	public static readonly BindableProperty HasItemsProperty = BindableProperty.Create(
	nameof(HasItems),
	typeof(bool),
	typeof(MarketPlanCardView),
	true);
	public bool HasItems
	{
		get => (bool)GetValue(HasItemsProperty);
		set => SetValue(HasItemsProperty, value);
	}

	public static readonly BindableProperty CtaCommandProperty = BindableProperty.Create(
	nameof(CtaCommand),
	typeof(ICommand),
	typeof(MarketPlanCardView));
	public ICommand CtaCommand
	{
		get => (ICommand)GetValue(CtaCommandProperty);
		set => SetValue(CtaCommandProperty, value);
	}

	/// <summary>
	/// Typed as object so that a value of any type can be bound, and the getter needs no cast.
	/// </summary>
	public static readonly BindableProperty CtaCommandParameterProperty = BindableProperty.Create(
		nameof(CtaCommandParameter),
		typeof(object),
		typeof(MarketPlanCardView));

	public object CtaCommandParameter
	{
		get=> GetValue(CtaCommandParameterProperty);
		set => SetValue(CtaCommandParameterProperty, value);
	}

	/// <summary>
	/// Defaults to null, so an unbound card has no collection at all, not an empty one.
	/// </summary>
	public static readonly BindableProperty MarketPlanItemCardsProperty = BindableProperty.Create(
	nameof(MarketPlanItemCards),
	typeof(ObservableCollection<MarketPlanItemCard>),
	typeof(MarketPlanCardView));

	public ObservableCollection<MarketPlanItemCard> MarketPlanItemCards
	{
		get => (ObservableCollection<MarketPlanItemCard>)GetValue(MarketPlanItemCardsProperty);
		set => SetValue(MarketPlanItemCardsProperty, value);
	}

	public static readonly BindableProperty TappedMarketPlanItemCardCommandProperty = BindableProperty.Create(
	nameof(TappedMarketPlanItemCardCommand),	
	typeof(ICommand),
	typeof(MarketPlanCardView));

	public ICommand TappedMarketPlanItemCardCommand
	{
		get => (ICommand)GetValue(TappedMarketPlanItemCardCommandProperty);
		set => SetValue(TappedMarketPlanItemCardCommandProperty, value);
	}

	public MarketPlanCardView()
	{
		InitializeComponent();
		// The handler runs on every binding context change, not only the first, so loading can
		// repeat. Execute receives a null parameter, and if no command is bound yet the
		// null-conditional call does nothing.
		BindingContextChanged += (sender, args) =>
		{
			LoadDataCommand?.Execute(null);
		};
	}
}

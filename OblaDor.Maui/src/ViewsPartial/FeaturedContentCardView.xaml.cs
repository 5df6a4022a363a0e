/*
 * A reusable card view that takes all of its inputs through bindable properties. These inputs are
 * a header, a link text, a collection of featured content items, three commands (item tap,
 * call-to-action and add-to-plan) and a parameter for the call-to-action. No property registers a
 * change callback, so this class only stores values and raises binding change notifications.
 * Anything that reacts to them is bound elsewhere.
 */
using System.Collections.ObjectModel;
using OblaDor.Maui.Models;

namespace OblaDor.Maui.ViewsPartial;

public partial class FeaturedContentCardView : ContentView
{
    /// <summary>
    /// Created without a default value, so Header reads as null until a value is set or bound.
    /// </summary>
    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(
        nameof(Header),
        typeof(string),
        typeof(FeaturedContentCardView));

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public static readonly BindableProperty UriTextProperty =
        BindableProperty.Create(
        nameof(UriText),
        typeof(string),
        typeof(FeaturedContentCardView));

    public string UriText
    {
        get => (string)GetValue(UriTextProperty);
        set => SetValue(UriTextProperty, value);
    }

    /// <summary>
    /// Assigning a new collection goes through SetValue and notifies bindings. Adding or removing
    /// items in the same ObservableCollection raises that collection's own change events instead.
    /// </summary>
    public static readonly BindableProperty FeaturedContentsProperty =
        BindableProperty.Create(
        nameof(FeaturedContents),
        typeof(ObservableCollection<MarketContentBlockCardFeaturedContent>),
        typeof(FeaturedContentCardView));

    public ObservableCollection<MarketContentBlockCardFeaturedContent> FeaturedContents
    {
        // Returns null until a collection is assigned, because the property has no default value.
        get => (ObservableCollection<MarketContentBlockCardFeaturedContent>) GetValue(FeaturedContentsProperty);
        set => SetValue(FeaturedContentsProperty, value);
    }

    public static readonly BindableProperty TappedFeaturedContentItemCardCommandProperty =
        BindableProperty.Create(
        nameof(TappedFeaturedContentItemCardCommand),
        typeof(System.Windows.Input.ICommand),
        typeof(FeaturedContentCardView));

    public System.Windows.Input.ICommand? TappedFeaturedContentItemCardCommand
    {
        get => (System.Windows.Input.ICommand?) GetValue(TappedFeaturedContentItemCardCommandProperty);
        set => SetValue(TappedFeaturedContentItemCardCommandProperty, value);
    }

    public static readonly BindableProperty CtaCommandProperty =
        BindableProperty.Create(
        nameof(CtaCommand),
        typeof(System.Windows.Input.ICommand),
        typeof(FeaturedContentCardView));

    public System.Windows.Input.ICommand? CtaCommand
    {
        get => (System.Windows.Input.ICommand?) GetValue(CtaCommandProperty);
        set => SetValue(CtaCommandProperty, value);
    }

    /// <summary>
    /// Typed as object so that any value, including null, can be handed to CtaCommand.
    /// </summary>
    public static readonly BindableProperty CtaCommandParameterProperty =
        BindableProperty.Create(
        nameof(CtaCommandParameter),
        typeof(object),
        typeof(FeaturedContentCardView));

    public object? CtaCommandParameter
    {
        get => GetValue(CtaCommandParameterProperty);
        set => SetValue(CtaCommandParameterProperty, value);
    }

    public static readonly BindableProperty TappedFeaturedContentItemCardAddToPlanCommandProperty =
        BindableProperty.Create(
        nameof(TappedFeaturedContentItemCardAddToPlanCommand),
        typeof(System.Windows.Input.ICommand),
        typeof(FeaturedContentCardView));

    public System.Windows.Input.ICommand? TappedFeaturedContentItemCardAddToPlanCommand
    {
        get => (System.Windows.Input.ICommand?) GetValue(TappedFeaturedContentItemCardAddToPlanCommandProperty);
        set => SetValue(TappedFeaturedContentItemCardAddToPlanCommandProperty, value);
    }

    public FeaturedContentCardView()
	{
		// Builds the view's visual tree from its markup, so named elements exist only after this
		// call.
		InitializeComponent();
	}
}

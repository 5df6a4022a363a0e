/*
 * Builds, in code, an exhibitor description plus five titled sections whose wrapping rows of
 * rounded tags bind to string lists on the inherited BindingContext.
 */
namespace OblaDor.Maui.Views;

using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using Application = Microsoft.Maui.Controls.Application;

/// <summary>
/// Bindings resolve against the inherited BindingContext, which must expose ExhibitorDescription
/// and list properties.
/// </summary>
public class ExhibitorOverviewContentView : ContentView
{
	public ExhibitorOverviewContentView()
	{
		// The "LightGreyColor" application resource must exist before construction, since every
		// header and tag reads it while being built.
		InitializeComponent();
	}

	/// <summary>
	/// Each tag template binds the item itself, since the lists hold strings.
	/// </summary>
	private void InitializeComponent()
	{
		var stackLayout = new VerticalStackLayout
		{
			Spacing = 5
		};

		var exhibitorSummaryTitle = new Label()
		{
			TextColor = (Color)Application.Current.Resources["LightGreyColor"],
			FontAttributes = FontAttributes.Bold,
			FontFamily = "CentraSelvelix-Bold",
			Text = "Exhibitor Overview"
		};

		var exhibitorSummaryValue = new Label()
		{
			Padding = new Thickness(0, 0, 0, 20),
			FontFamily = "CentraSelvelix-Light"
		};

		exhibitorSummaryValue.SetBinding(Label.TextProperty, "ExhibitorDescription");

		var productCategoriesBorder = new Border
		{
			Padding = new Thickness(0, 0, 0, 0),
			BackgroundColor = Colors.WhiteSmoke,
			StrokeThickness = 1
		};

		var productCategoriesTitle = new Label()
		{
			Padding = new Thickness(0, 20, 0, 0),
			TextColor = (Color)Application.Current.Resources["LightGreyColor"],
			FontAttributes = FontAttributes.Bold,
			FontFamily = "CentraSelvelix-Bold",
			Text = "Product Categories"
		};

		var productCategoriesFlexLayout = new FlexLayout
		{
			Margin = new Thickness(0, 5, 0, 0),
			AlignItems = Microsoft.Maui.Layouts.FlexAlignItems.Start
		};

		productCategoriesFlexLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ProductCategories");

		productCategoriesFlexLayout.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
		productCategoriesFlexLayout.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.Start);
		productCategoriesFlexLayout.SetValue(FlexLayout.WrapProperty, FlexWrap.Wrap);

		var productCategoriesDataTemplate = new DataTemplate(() =>
		{
			var border = new Border
			{
				Padding = new Thickness(10, 5, 10, 5),
				Margin = new Thickness(0, 0, 10, 10),
				BackgroundColor = (Color)Application.Current.Resources["LightGreyColor"],
				StrokeShape = new RoundRectangle() { CornerRadius = 15 },
			};

			var label = new Label()
			{
				Padding = new Thickness(5),
				TextColor = Colors.White,
				FontFamily = "CentraSelvelix-Bold",
				FontSize = 10
			};

			label.SetBinding(Label.TextProperty, ".");

			border.Content = label;

			return border;
		});
		productCategoriesFlexLayout.SetValue(BindableLayout.ItemTemplateProperty, productCategoriesDataTemplate);

		var stylesBorder = new Border
		{
			Padding = new Thickness(0, 0, 0, 0),
			BackgroundColor = Colors.WhiteSmoke,
			StrokeThickness = 1
		};

		var stylesTitle = new Label()
		{
			Padding = new Thickness(0, 20, 0, 0),
			TextColor = (Color)Application.Current.Resources["LightGreyColor"],
			FontAttributes = FontAttributes.Bold,
			FontFamily = "CentraSelvelix-Bold",
			Text = "Style"
		};

		var stylesFlexLayout = new FlexLayout
		{
			AlignItems = Microsoft.Maui.Layouts.FlexAlignItems.Start
		};

		stylesFlexLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Styles");

		stylesFlexLayout.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
		stylesFlexLayout.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.Start);
		stylesFlexLayout.SetValue(FlexLayout.WrapProperty, FlexWrap.Wrap);

		var stylesDataTemplate = new DataTemplate(() =>
		{
			var border = new Border
			{
				Padding = new Thickness(10, 5, 10, 5),
				Margin = new Thickness(0, 0, 10, 10),
				BackgroundColor = (Color)Application.Current.Resources["LightGreyColor"],
				StrokeShape = new RoundRectangle() { CornerRadius = 15 },
			};

			var label = new Label()
			{
				Padding = new Thickness(5),
				TextColor = Colors.White,
				FontFamily = "CentraSelvelix-Bold",
				FontSize = 10
			};

			label.SetBinding(Label.TextProperty, ".");

			border.Content = label;

			return border;
		});
		stylesFlexLayout.SetValue(BindableLayout.ItemTemplateProperty, stylesDataTemplate);

		var pricePointsBorder = new Border
		{
			Padding = new Thickness(0, 0, 0, 0),
			BackgroundColor = Colors.WhiteSmoke,
			StrokeThickness = 1
		};

		var pricePointsTitle = new Label()
		{
			Padding = new Thickness(0, 20, 0, 0),
			TextColor = (Color)Application.Current.Resources["LightGreyColor"],
			FontAttributes = FontAttributes.Bold,
			FontFamily = "CentraSelvelix-Bold",
			Text = "Price Point"
		};

		var pricePointsFlexLayout = new FlexLayout
		{
			AlignItems = Microsoft.Maui.Layouts.FlexAlignItems.Start
		};

		pricePointsFlexLayout.SetBinding(BindableLayout.ItemsSourceProperty, "PricePoints");

		pricePointsFlexLayout.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
		pricePointsFlexLayout.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.Start);
		pricePointsFlexLayout.SetValue(FlexLayout.WrapProperty, FlexWrap.Wrap);

		var pricePointsDataTemplate = new DataTemplate(() =>
		{
			var border = new Border
			{
				Padding = new Thickness(10, 5, 10, 5),
				Margin = new Thickness(0, 0, 10, 10),
				BackgroundColor = (Color)Application.Current.Resources["LightGreyColor"],
				StrokeShape = new RoundRectangle() { CornerRadius = 15 },
			};

			var label = new Label()
			{
				Padding = new Thickness(5),
				TextColor = Colors.White,
				FontFamily = "CentraSelvelix-Bold",
				FontSize = 10
			};

			label.SetBinding(Label.TextProperty, ".");

			border.Content = label;

			return border;
		});
		pricePointsFlexLayout.SetValue(BindableLayout.ItemTemplateProperty, pricePointsDataTemplate);

		var specialOfferingsBorder = new Border
		{
			Padding = new Thickness(0, 0, 0, 0),
			BackgroundColor = Colors.WhiteSmoke,
			StrokeThickness = 1
		};

		var specialOfferingsTitle = new Label()
		{
			Padding = new Thickness(0, 20, 0, 0),
			TextColor = (Color)Application.Current.Resources["LightGreyColor"],
			FontAttributes = FontAttributes.Bold,
			FontFamily = "CentraSelvelix-Bold",
			Text = "Special Offerings"
		};

		var specialOfferingsFlexLayout = new FlexLayout
		{
			AlignItems = Microsoft.Maui.Layouts.FlexAlignItems.Start
		};

		specialOfferingsFlexLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SpecialProductOfferings");

		specialOfferingsFlexLayout.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
		specialOfferingsFlexLayout.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.Start);
		specialOfferingsFlexLayout.SetValue(FlexLayout.WrapProperty, FlexWrap.Wrap);

		var specialOfferingsDataTemplate = new DataTemplate(() =>
		{
			var border = new Border
			{
				Padding = new Thickness(10, 5, 10, 5),
				Margin = new Thickness(0, 0, 10, 10),
				BackgroundColor = (Color)Application.Current.Resources["LightGreyColor"],
				StrokeShape = new RoundRectangle() { CornerRadius = 15 },
			};

			var label = new Label()
			{
				Padding = new Thickness(5),
				TextColor = Colors.White,
				FontFamily = "CentraSelvelix-Bold",
				FontSize = 10
			};

			label.SetBinding(Label.TextProperty, ".");

			border.Content = label;

			return border;
		});
		specialOfferingsFlexLayout.SetValue(BindableLayout.ItemTemplateProperty, specialOfferingsDataTemplate);

		var buyingPreferencesBorder = new Border
		{
			Padding = new Thickness(0, 0, 0, 0),
			BackgroundColor = Colors.WhiteSmoke,
			StrokeThickness = 1
		};

		var buyingPreferencesTitle = new Label()
		{
			Padding = new Thickness(0, 20, 0, 0),
			TextColor = (Color)Application.Current.Resources["LightGreyColor"],
			FontAttributes = FontAttributes.Bold,
			FontFamily = "CentraSelvelix-Bold",
			Text = "Buying Preferences"
		};

		var buyingPreferencesFlexLayout = new FlexLayout
		{
			AlignItems = Microsoft.Maui.Layouts.FlexAlignItems.Start
		};

		buyingPreferencesFlexLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ExhibitorBuyingPreferences");

		buyingPreferencesFlexLayout.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
		buyingPreferencesFlexLayout.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.Start);
		buyingPreferencesFlexLayout.SetValue(FlexLayout.WrapProperty, FlexWrap.Wrap);

		var buyingPreferencesDataTemplate = new DataTemplate(() =>
		{
			var border = new Border
			{
				Padding = new Thickness(10, 5, 10, 5),
				Margin = new Thickness(0, 0, 10, 10),
				BackgroundColor = (Color)Application.Current.Resources["LightGreyColor"],
				StrokeShape = new RoundRectangle() { CornerRadius = 15 },
			};

			var label = new Label()
			{
				Padding = new Thickness(5),
				TextColor = Colors.White,
				FontFamily = "CentraSelvelix-Bold",
				FontSize = 10
			};

			label.SetBinding(Label.TextProperty, ".");

			border.Content = label;

			return border;
		});
		buyingPreferencesFlexLayout.SetValue(BindableLayout.ItemTemplateProperty, buyingPreferencesDataTemplate);

		stackLayout.Children.Add(exhibitorSummaryTitle);
		stackLayout.Children.Add(exhibitorSummaryValue);
		stackLayout.Children.Add(productCategoriesBorder);
		stackLayout.Children.Add(productCategoriesTitle);
		stackLayout.Children.Add(productCategoriesFlexLayout);
		stackLayout.Children.Add(stylesBorder);
		stackLayout.Children.Add(stylesTitle);
		stackLayout.Children.Add(stylesFlexLayout);
		stackLayout.Children.Add(pricePointsBorder);
		stackLayout.Children.Add(pricePointsTitle);
		stackLayout.Children.Add(pricePointsFlexLayout);
		stackLayout.Children.Add(specialOfferingsBorder);
		stackLayout.Children.Add(specialOfferingsTitle);
		stackLayout.Children.Add(specialOfferingsFlexLayout);
		stackLayout.Children.Add(buyingPreferencesBorder);
		stackLayout.Children.Add(buyingPreferencesTitle);
		stackLayout.Children.Add(buyingPreferencesFlexLayout);

		Content = stackLayout;
	}
}

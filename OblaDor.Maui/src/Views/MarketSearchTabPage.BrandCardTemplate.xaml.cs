/*
 * Builds, in code, the brand card shown for each item of the market search list.
 * CreateBrandCardTemplate wraps CreateBrandCardView in a DataTemplate, so each card is a Border
 * holding a three-column Grid: a logo or initial placeholder, a stack of tags and text, and
 * add/remove buttons. Most bindings resolve against the card's item. The tap command comes through
 * the page's ViewModel property, and the add/remove commands come from the nearest ancestor whose
 * BindingContext is a MarketSearchTabViewModel. Colors and converters are looked up by key through
 * FindResource.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using FFImageLoading.Maui;
using Microsoft.Maui.Controls.Shapes;

namespace OblaDor.Maui.Views;

public partial class MarketSearchTabPage : BaseMarketTabContentPage<MarketSearchTabViewModel>
{
    /// <summary>
    /// DataTemplate is given a factory method rather than a view, so CreateBrandCardView is called
    /// to build a new control tree for each card it creates, and no controls are shared between
    /// cards.
    /// </summary>
    private DataTemplate CreateBrandCardTemplate() => new DataTemplate(CreateBrandCardView);

    /// <summary>
    /// Page resources are checked first, so a page-level entry overrides an application entry with
    /// the same key. It returns null when neither dictionary has the key or there is no current
    /// Application. Callers cast the result to IValueConverter, and a null cast yields a binding
    /// with no converter.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        return Microsoft.Maui.Controls.Application.Current != null && Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value) ? value : null;
    }

    private Border CreateBrandCardView()
    {
        var myBorder = new Border
        {
            StyleId = "myBorder",
            HeightRequest = 100,
            Margin = new Thickness(12, 0, 12, 0),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
        };
        // FindResource returns object, and SetValue on the bindable property accepts it without a
        // cast to Color.
        myBorder.SetValue(VisualElement.BackgroundColorProperty, FindResource("PrimaryBackgroundLight"));

        var tapGesture = new TapGestureRecognizer();
        // The source is the page itself, so the path walks the page's ViewModel property, not the
        // item. The "." parameter passes the card's own BindingContext, the brand item, to the
        // command.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectedBrandCardCommand", source: this));
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        myBorder.GestureRecognizers.Add(tapGesture);

        // Column 0 is Auto-sized to the 100-wide logo or placeholder, column 1 takes the remaining
        // width for details, and column 2 fits the 24-wide buttons.
        var grid = new Grid
        {
            Margin = new Thickness(0),
            Padding = new Thickness(0, 0, 16, 0),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 10,
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)),
        };

        // Placeholder showing the brand's initial when there is no logo
        var initialBorder = new Border
        {
            Padding = new Thickness(0),
            HeightRequest = 100,
            VerticalOptions = LayoutOptions.Start,
            WidthRequest = 100,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8, 0, 8, 0) },
        };
        initialBorder.SetValue(VisualElement.BackgroundColorProperty, FindResource("LightGreyBackgroundColor"));
        // initialBorder and logoBorder both stay in column 0. Their visibility comes from the same
        // BrandLogo value through a converter and its inverted counterpart.
        initialBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("BrandLogo", converter: (IValueConverter)FindResource("NullOrEmptyToBooleanConverter")));

        var initialLabel = new Label
        {
            FontFamily = "CentraSelvelix-Bold",
            FontSize = 28,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        // Text is derived from BrandName by BrandNameInitialConverter. The color reuses the card's
        // background resource key.
        initialLabel.SetBinding(Label.TextProperty, new Binding("BrandName", converter: (IValueConverter)FindResource("BrandNameInitialConverter")));
        initialLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryBackgroundLight"));
        initialBorder.Content = initialLabel;
        grid.Children.Add(initialBorder);

        var logoBorder = new Border
        {
            BackgroundColor = Colors.Transparent,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8, 0, 8, 0) },
        };
        logoBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("BrandLogo", converter: (IValueConverter)FindResource("NullOrEmptyToBooleanInvertedConverter")));

        // FFImageLoading's CachedImage keeps the loaded image cached for five days. Its 100x100
        // size matches the placeholder, so column 0 keeps the same width whichever of the two is
        // visible.
        var logoImage = new CachedImage
        {
            CacheDuration = TimeSpan.FromDays(5),
            HeightRequest = 100,
            WidthRequest = 100,
        };
        logoImage.SetBinding(CachedImage.SourceProperty, new Binding("BrandLogo"));
        logoBorder.Content = logoImage;
        grid.Children.Add(logoBorder);

        var details = new VerticalStackLayout
        {
            Margin = new Thickness(12, 12, 16, 16),
            Spacing = 2,
            VerticalOptions = LayoutOptions.Center,
        };
        // details goes in the star column. The logo, placeholder and tags rely on the default
        // column 0 or their parent stack.
        Grid.SetColumn(details, 1);

        var tags = new HorizontalStackLayout { Spacing = 4 };

        var newTag = new Border
        {
            Margin = new Thickness(0, 0, 0, 0),
            HeightRequest = 15,
            WidthRequest = 34,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(2) },
        };
        newTag.SetValue(VisualElement.BackgroundColorProperty, FindResource("BlueTagBackgroundAppColorLight"));
        // Bound straight to the item's NewToMarket value with no converter, so the property must
        // be a boolean. The specials tag below is bound the same way to ShowSpecials.
        newTag.SetBinding(VisualElement.IsVisibleProperty, new Binding("NewToMarket"));

        var newLabel = new Label
        {
            FontFamily = "CentraSelvelix-Bold",
            FontSize = 11,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "New",
        };
        newLabel.SetValue(Label.TextColorProperty, FindResource("RegisteredForegroundLight"));
        newTag.Content = newLabel;
        tags.Children.Add(newTag);

        var specialsTag = new Border
        {
            Margin = new Thickness(0, 2, 0, 0),
            HeightRequest = 15,
            WidthRequest = 77,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(2) },
        };
        specialsTag.SetValue(VisualElement.BackgroundColorProperty, FindResource("BlueTagBackgroundAppColorLight"));
        specialsTag.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSpecials"));

        var specialsLabel = new Label
        {
            FontFamily = "CentraSelvelix-Bold",
            FontSize = 11,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Show Special",
        };
        specialsLabel.SetValue(Label.TextColorProperty, FindResource("ShowSpecialsTextAppColorLight"));
        specialsTag.Content = specialsLabel;
        tags.Children.Add(specialsTag);
        details.Children.Add(tags);

        var brandNameRow = new HorizontalStackLayout { Spacing = 8 };
        var brandNameLabel = new Label
        {
            FontFamily = "CentraSelvelix-Bold",
            FontSize = 16,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaximumWidthRequest = 200,
        };
        // The 200-unit MaximumWidthRequest, together with TailTruncation, cuts a long brand name
        // with an ellipsis instead of pushing the row wider.
        brandNameLabel.SetBinding(Label.TextProperty, new Binding("BrandName"));
        brandNameLabel.SetValue(Label.TextColorProperty, FindResource("SecondaryForegroundLight"));
        brandNameRow.Children.Add(brandNameLabel);
        details.Children.Add(brandNameRow);

        var exhibitorRow = new HorizontalStackLayout { Spacing = 8 };
        var exhibitorLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontFamily = "CentraSelvelix",
            FontSize = 14,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaximumWidthRequest = 200,
        };
        // The format prefixes the name, so "Acme" displays as "@ Acme". Visibility is driven by
        // the same property through the inverted converter that logoBorder also uses.
        exhibitorLabel.SetBinding(Label.TextProperty, new Binding("ShownByExhibitorName", stringFormat: "@ {0}"));
        exhibitorLabel.SetValue(Label.TextColorProperty, FindResource("TertiaryForegroundLight"));
        exhibitorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShownByExhibitorName", converter: (IValueConverter)FindResource("NullOrEmptyToBooleanInvertedConverter")));
        exhibitorRow.Children.Add(exhibitorLabel);
        details.Children.Add(exhibitorRow);

        var showroomRow = new HorizontalStackLayout { Spacing = 8 };
        // Glyph comes from the Juniper icon font. Size 14 matches the showroom label's font size.
        var showroomIcon = new FontImageSource
        {
            FontFamily = "Juniper",
            Glyph = "\uE91A",
            Size = 14,
        };
        showroomIcon.SetValue(FontImageSource.ColorProperty, FindResource("TertiaryForegroundLight"));
        showroomRow.Children.Add(new Image { Source = showroomIcon });

        var showroomLabel = new Label
        {
            FontSize = 14,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaximumWidthRequest = 210,
            FontFamily = "CentraSelvelix-Light",
            TextColor = Color.FromArgb("#565656"),
        };
        // The converter maps ExhibitorShowrooms to the displayed value first. The "{0}" format
        // then renders that result as its string form.
        showroomLabel.SetBinding(Label.TextProperty, new Binding("ExhibitorShowrooms", converter: (IValueConverter)FindResource("ShowroomsToRoomIdConverter"), stringFormat: "{0}"));
        showroomRow.Children.Add(showroomLabel);
        details.Children.Add(showroomRow);
        grid.Children.Add(details);

        var addButton = new ImageButton
        {
            HeightRequest = 24,
            WidthRequest = 24,
            BackgroundColor = Colors.White,
            CornerRadius = 12,
        };
        Grid.SetColumn(addButton, 2);
        // FindAncestorBindingContext walks up from the button to the first ancestor whose
        // BindingContext is a MarketSearchTabViewModel and reads AddBrandToPlanCommand there. The
        // "." parameter still passes the brand item.
        addButton.SetBinding(ImageButton.CommandProperty, new Binding("AddBrandToPlanCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MarketSearchTabViewModel))));
        addButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
        // HasMarketPlan is read from the item. Add shows when it is false, via
        // InvertedBoolConverter, while remove is bound to it directly. Both buttons occupy the
        // same column 2 cell.
        addButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasMarketPlan", converter: (IValueConverter)FindResource("InvertedBoolConverter")));

        var addIcon = new FontImageSource
        {
            FontFamily = "Juniper",
            Glyph = "\uE9C1",
        };
        addIcon.SetValue(FontImageSource.ColorProperty, FindResource("OrangeBackgroundLight"));
        addButton.Source = addIcon;

        // The shadow is offset 1 unit downward, with a radius of 2 and 25% opacity. Its brush is
        // set by key through SetValue, as with the colors.
        var addShadow = new Shadow
        {
            Offset = new Point(0, 1),
            Radius = 2,
            Opacity = 0.25f,
        };
        addShadow.SetValue(Shadow.BrushProperty, FindResource("PrimaryForegroundLight"));
        addButton.Shadow = addShadow;
        grid.Children.Add(addButton);

        var removeButton = new ImageButton
        {
            HeightRequest = 24,
            WidthRequest = 24,
            BackgroundColor = Colors.White,
            CornerRadius = 12,
        };
        Grid.SetColumn(removeButton, 2);
        // This mirrors the add button, except that RemoveBrandFromPlanCommand is taken from the
        // same ancestor view model.
        removeButton.SetBinding(ImageButton.CommandProperty, new Binding("RemoveBrandFromPlanCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MarketSearchTabViewModel))));
        removeButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
        removeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasMarketPlan"));

        var removeIcon = new FontImageSource
        {
            FontFamily = "Juniper",
            Glyph = "\uE9E4",
        };
        removeIcon.SetValue(FontImageSource.ColorProperty, FindResource("RegisteredForegroundLight"));
        removeButton.Source = removeIcon;

        var removeShadow = new Shadow
        {
            Offset = new Point(0, 1),
            Radius = 2,
            Opacity = 0.25f,
        };
        removeShadow.SetValue(Shadow.BrushProperty, FindResource("PrimaryForegroundLight"));
        removeButton.Shadow = removeShadow;
        grid.Children.Add(removeButton);

        // The Border returned here is the template's root, so the tap recognizer added earlier
        // sits on the outermost element of the card.
        myBorder.Content = grid;
        return myBorder;
    }
}

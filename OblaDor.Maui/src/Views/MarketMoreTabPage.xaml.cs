/*
 * Builds the content-block item templates for a market tab page in code and installs them into the
 * template selector declared in the page's XAML resources. The constructor loads the XAML first
 * and then calls SetContentBlockTemplates, which finds the selector on the root Grid and assigns
 * one DataTemplate to each block kind. In each template, card properties bind to paths named after
 * MarketContentBlockModel members, resolved against each item. Command bindings use the page as
 * their source, so taps reach commands on the page's ViewModel rather than on the item.
 */
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Xaml;
using OblaDor.Maui.Models;
using OblaDor.Maui.Selectors;
using OblaDor.Maui.ViewsPartial;
namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{
    public MarketMoreTabPage(MarketMoreTabViewModel marketMoreTabViewModel, IAppNavigation appNavigation,
        Core.Services.IExceptionHandlerService exceptionHandlerService, ILogger<MarketMoreTabPage> logger) : base(
        marketMoreTabViewModel, appNavigation, exceptionHandlerService, logger)
    {
        // Must run before SetContentBlockTemplates, because the selector lookup reads Content and
        // its Resources, which exist only once the XAML is loaded.
        InitializeComponent();

        SetContentBlockTemplates();
    }

    /// <summary>
    /// Template of the big-image blocks, built by <see cref="CreateCardTemplate"/>.
    /// </summary>
    private DataTemplate CardTemplate;

    /// <summary>
    /// The XAML declares the content-block templates empty; their content is built in code, so the
    /// templates of the XAML's selector are replaced here, after InitializeComponent.
    /// </summary>
    private void SetContentBlockTemplates()
    {
        // Runs before the selector check, so CardTemplate is set even when the lookup below
        // returns early.
        CreateCardTemplate();

        // If the root is not a Grid, or the resource is missing or of another type, this returns
        // quietly and the selector keeps the templates declared in XAML.
        if (Content is not Grid grid
            || !grid.Resources.TryGetValue("MarketContentBlockTemplateSelector", out var resource)
            || resource is not MarketContentBlockTemplateSelector templateSelector)
        {
            return;
        }

        templateSelector.DefaultTemplate = CreateUnknownBlockTemplate();
        // The method group acts as the template factory and is invoked each time the template
        // creates a view.
        templateSelector.MarketPlansTemplate = new DataTemplate(CreateMarketPlanCardView);
        templateSelector.IconPresetsTemplate = CreateIconPresetsCardTemplate();
        templateSelector.BigImageTemplate = CardTemplate;
        templateSelector.FeaturedContentTemplate = CreateFeaturedContentBlockTemplate();
        // This is a second big-image template, separate from CardTemplate: it binds no header and
        // hides itself while the view model has plan item cards.
        templateSelector.MarketPlanCtaTemplate = CreateBigImageCardTemplate();
    }

    private void CreateCardTemplate()
    {
		CardTemplate = new DataTemplate(() =>
		{
			var card = new ViewsPartial.BigImageCardView();

			card.SetBinding(ViewsPartial.BigImageCardView.HeaderProperty, new Binding(nameof(MarketContentBlockModel.Header)));

			// The page is the binding source, so this path resolves through the page's ViewModel.
			// The parameter binding below has no source and takes the tapped block's URI from the
			// item.
			card.SetBinding(ViewsPartial.BigImageCardView.ImageCommandProperty, new Binding("ViewModel.GoToUriCommand", source: this));
			card.SetBinding(ViewsPartial.BigImageCardView.ImageCommandParameterProperty, new Binding(nameof(MarketContentBlockModel.MarketContentBlockUri)));
			card.SetBinding(ViewsPartial.BigImageCardView.ImageUriProperty, new Binding(nameof(MarketContentBlockModel.ImageUri)));

			return card;
		});
    }

    private static DataTemplate CreateUnknownBlockTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label();
            // For example, a TypeString of "Poll" is shown as "Unknown MarketContentBlockType:
            // Poll". TargetNullValue supplies the text used when TypeString is null.
            label.SetBinding(Label.TextProperty, new Binding(nameof(MarketContentBlockModel.TypeString), stringFormat: "Unknown MarketContentBlockType: {0}")
            {
                TargetNullValue = "null"
            });
            // As a dynamic resource, the colour follows later changes to the OrangeBackgroundLight
            // resource.
            label.SetDynamicResource(Label.TextColorProperty, "OrangeBackgroundLight");
            label.FontFamily = "CentraSelvelix-Book";
            label.FontSize = Device.GetNamedSize(NamedSize.Micro, label.GetType());
            return label;
        });
    }

    private DataTemplate CreateIconPresetsCardTemplate()
    {
        return new DataTemplate(() =>
        {
            var card = new IconPresetsCardView();
            // Adds a 12-unit left inset, matching the featured content card.
            card.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new Thickness(12, 0, 0, 0));

            card.SetBinding(IconPresetsCardView.HeaderProperty, new Binding(nameof(MarketContentBlockModel.Header)));
            card.SetBinding(IconPresetsCardView.UriTextProperty, new Binding(nameof(MarketContentBlockModel.UriText)));
            card.SetBinding(IconPresetsCardView.CtaCommandProperty, new Binding("ViewModel.GoToUriCommand", source: this));
            card.SetBinding(IconPresetsCardView.CtaCommandParameterProperty, new Binding(nameof(MarketContentBlockModel.MarketContentBlockUri)));
            card.SetBinding(IconPresetsCardView.IconPresetsProperty, new Binding(nameof(MarketContentBlockModel.IconPresets)));
            // Preset taps go to their own view-model command, separate from the header
            // call-to-action bound at 92.
            card.SetBinding(IconPresetsCardView.TappedIconPresetCommandProperty, new Binding("ViewModel.GoToIconPresetCommand", source: this));

            return card;
        });
    }

    /// <summary>
    /// Creates the template that shows a featured content block as a card.
    /// </summary>
    private DataTemplate CreateFeaturedContentBlockTemplate()
    {
        return new DataTemplate(() =>
        {
            var card = new FeaturedContentCardView
            {
                Padding = new Thickness(12, 0, 0, 0)
            };

            // The string-path overload is equivalent to the explicit Binding objects used in the
            // other templates.
            card.SetBinding(FeaturedContentCardView.HeaderProperty, nameof(MarketContentBlockModel.Header));
            card.SetBinding(FeaturedContentCardView.UriTextProperty, nameof(MarketContentBlockModel.UriText));
            card.SetBinding(FeaturedContentCardView.CtaCommandProperty,
                new Binding("ViewModel.GoToUriCommand", source: this));
            card.SetBinding(FeaturedContentCardView.CtaCommandParameterProperty, nameof(MarketContentBlockModel.MarketContentBlockUri));
            card.SetBinding(FeaturedContentCardView.FeaturedContentsProperty, nameof(MarketContentBlockModel.FeaturedTiles));
            card.SetBinding(FeaturedContentCardView.TappedFeaturedContentItemCardCommandProperty,
                new Binding("ViewModel.GoToFeaturedContentCommand", source: this));
            card.SetBinding(FeaturedContentCardView.TappedFeaturedContentItemCardAddToPlanCommandProperty,
                new Binding("ViewModel.AddFeaturedContentToPlanCommand", source: this));

            return card;
        });
    }

	DataTemplate CreateBigImageCardTemplate()
	{
		return new DataTemplate(() =>
		{
			var cardView = new BigImageCardView();

			object? invertedBoolConverter = null;
			// The converter is looked up each time a view is created, first in the page resources
			// and then in the application resources. If neither has it, the converter stays null
			// and IsVisible binds directly to HasMarketPlanItemCards.
			if (!Resources.TryGetValue("InvertedBoolConverter", out invertedBoolConverter))
			{
				Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue("InvertedBoolConverter", out invertedBoolConverter);
			}

			// With the converter found, a true HasMarketPlanItemCards hides the card and a false
			// value shows it.
			cardView.SetBinding(VisualElement.IsVisibleProperty, new Binding(
				"ViewModel.HasMarketPlanItemCards",
				converter: invertedBoolConverter as IValueConverter,
				source: this));
			cardView.SetBinding(BigImageCardView.ImageCommandProperty, new Binding(
				"ViewModel.GoToUriCommand",
				source: this));
			// These string paths name the same model properties as the nameof bindings in
			// CreateCardTemplate.
			cardView.SetBinding(BigImageCardView.ImageCommandParameterProperty, new Binding("MarketContentBlockUri"));
			cardView.SetBinding(BigImageCardView.ImageUriProperty, new Binding("ImageUri"));

			return cardView;
		});
	}
}

/*
 * Renders the market home tab by handing its view model, navigation, exception handler and logger
 * to the base tab page and then building the XAML UI. Content blocks are drawn with data templates
 * made in code. Each small loader class holds a back-reference to the page and asks the matching
 * factory for a fresh view whenever the list realizes an item. In each template, block data such
 * as Header, UriText and MarketContentBlockUri binds to the item's binding context. Commands and
 * shared lists bind through the page with "ViewModel." paths, so every card reaches the page's
 * view model. A retry button restarts pull-to-refresh.
 */
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;
using OblaDor.Maui.Converters;
using OblaDor.Maui.Models;
using OblaDor.Maui.Selectors;
using OblaDor.Maui.ViewsPartial;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolkit.PullToRefresh;

namespace OblaDor.Maui.Views;

public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
	public MarketHomeTabPage(MarketHomeTabViewModel marketHomeViewModel,
		IAppNavigation appNavigation, IExceptionHandlerService exceptionHandlerService,
		ILogger<MarketHomeTabPage> logger)
		: base(marketHomeViewModel, appNavigation, exceptionHandlerService, logger)
	{
		InitializeComponent();
	}

    /// <summary>
    /// Retry goes through the pull-to-refresh control rather than a direct reload, so the user sees
    /// the same refreshing state and the same refresh handling runs as for a manual pull.
    /// </summary>
    private void Button_OnTryAgainClicked(object sender, EventArgs e)
    {
        PullToRefresh.StartRefreshing();
    }

    // Template loaders used by InitializeComponent: each realizes one item of the template built
    // by the matching Create... method below (or in a kept piece of this class).
    private sealed class UnknownBlockTemplateLoader
    {
        /// <summary>
        /// Must be assigned before LoadDataTemplate is called; a null root makes the factory call
        /// throw.
        /// </summary>
        public MarketHomeTabPage root;

        public object LoadDataTemplate() => root.CreateUnknownBlockTemplate().CreateContent();
    }

    private sealed class ContentBlockCardTemplateLoader
    {
        public MarketHomeTabPage root;

        public object LoadDataTemplate() => root.CreateContentBlockCardTemplate().CreateContent();
    }

    private sealed class IconPresetsTemplateLoader
    {
        public MarketHomeTabPage root;

        /// <summary>
        /// This loader returns a ready view instead of a DataTemplate's content, so each call
        /// builds a new IconPresetsCardView directly.
        /// </summary>
        public object LoadDataTemplate() => root.CreateIconPresetsCardView();
    }

    private sealed class BigImageBlockTemplateLoader
    {
        public MarketHomeTabPage root;

        public object LoadDataTemplate() => root.CreateBigImageBlockTemplate().CreateContent();
    }

    private sealed class FeaturedContentBlockTemplateLoader
    {
        public MarketHomeTabPage root;

        public object LoadDataTemplate() => root.CreateFeaturedContentBlockTemplate().CreateContent();
    }

    private sealed class BigImageCardTemplateLoader
    {
        public MarketHomeTabPage root;

        public object LoadDataTemplate() => root.CreateBigImageCardTemplate().CreateContent();
    }

    private sealed class PullingViewTemplateLoader
    {
        public MarketHomeTabPage root;

        /// <summary>
        /// The pulling and refreshing states both get their own new "Pull to Refresh" label
        /// instance from the same factory.
        /// </summary>
        public object LoadDataTemplate() => root.CreatePullToRefreshLabel();
    }

    private sealed class RefreshingViewTemplateLoader
    {
        public MarketHomeTabPage root;

        public object LoadDataTemplate() => root.CreatePullToRefreshLabel();
    }

    // A block of a type this app does not know shows its type name, so it is visible but harmless.
    private DataTemplate CreateUnknownBlockTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label();
            // For a TypeString of "Promo" the label reads "Unknown MarketContentBlockType: Promo".
            // A null TypeString falls back to the literal "null".
            label.SetBinding(Label.TextProperty, new Binding(nameof(MarketContentBlockModel.TypeString), stringFormat: "Unknown MarketContentBlockType: {0}")
            {
                TargetNullValue = "null"
            });
            // A dynamic resource keeps following the dictionary entry, so a later change to the
            // color key updates already created labels.
            label.SetDynamicResource(Label.TextColorProperty, "OrangeBackgroundLight");
            label.FontFamily = "CentraSelvelix-Book";
            label.FontSize = 10;
            return label;
        });
    }

   private DataTemplate CreateContentBlockCardTemplate()
   {
      return new DataTemplate(() =>
      {
         // Only the left edge is padded, by 7 units.
         var cardView = new MarketPlanCardView
         {
            Padding = new Thickness(7,
               0,
               0,
               0),
         };

         cardView.SetBinding(MarketPlanCardView.HeaderProperty,
            nameof(MarketContentBlockModel.Header));
         cardView.SetBinding(MarketPlanCardView.UriTextProperty,
            nameof(MarketContentBlockModel.UriText));
         // In this lambda, this is the page, not the item. Every plan card therefore shares one
         // HasMarketPlanItemCards flag and one MarketPlanItemCards list from the view model, while
         // header and link still come from the block.
         cardView.SetBinding(MarketPlanCardView.HasItemsProperty,
            new Binding("ViewModel.HasMarketPlanItemCards", source: this));
         cardView.SetBinding(MarketPlanCardView.LoadDataCommandProperty,
            new Binding("ViewModel.LoadMarketPlanCardViewDataCommand", source: this));
         cardView.SetBinding(MarketPlanCardView.CtaCommandProperty,
            new Binding("ViewModel.GoToUriCommand", source: this));
         // The block's own URI becomes the argument of GoToUriCommand, so each card's call to
         // action opens its block's link.
         cardView.SetBinding(MarketPlanCardView.CtaCommandParameterProperty,
            nameof(MarketContentBlockModel.MarketContentBlockUri));
         cardView.SetBinding(MarketPlanCardView.MarketPlanItemCardsProperty,
            new Binding("ViewModel.MarketPlanItemCards", source: this));
         cardView.SetBinding(MarketPlanCardView.TappedMarketPlanItemCardCommandProperty,
            new Binding("ViewModel.GoToExhibitorCommand", source: this));

         return cardView;
      });
   }

    object CreateIconPresetsCardView()
    {
        var iconPresetsCardView = new IconPresetsCardView
        {
            Padding = new Thickness(12, 0, 0, 0)
        };

        iconPresetsCardView.SetBinding(IconPresetsCardView.HeaderProperty, new Binding(nameof(MarketContentBlockModel.Header)));
        iconPresetsCardView.SetBinding(IconPresetsCardView.UriTextProperty, new Binding(nameof(MarketContentBlockModel.UriText)));
        // The nameof path resolves to "ViewModel.GoToUriCommand", the same path the other
        // templates spell as a literal.
        iconPresetsCardView.SetBinding(IconPresetsCardView.CtaCommandProperty, new Binding($"{nameof(ViewModel)}.{nameof(ViewModel.GoToUriCommand)}", source: ThisMarketHomeTabPage));
        iconPresetsCardView.SetBinding(IconPresetsCardView.CtaCommandParameterProperty, new Binding(nameof(MarketContentBlockModel.MarketContentBlockUri)));
        // Unlike plan cards, icon presets come from the block itself, so each block can show a
        // different set.
        iconPresetsCardView.SetBinding(IconPresetsCardView.IconPresetsProperty, new Binding(nameof(MarketContentBlockModel.IconPresets)));
        iconPresetsCardView.SetBinding(IconPresetsCardView.TappedIconPresetCommandProperty, new Binding($"{nameof(ViewModel)}.{nameof(ViewModel.GoToIconPresetCommand)}", source: ThisMarketHomeTabPage));

        return iconPresetsCardView;
    }

    // Large image card for a content block; tapping the image runs the view model's GoToUriCommand.
    private DataTemplate CreateBigImageBlockTemplate()
    {
        return new DataTemplate(() =>
        {
            var bigImageCard = new BigImageCardView();
            // Header and image URI come from the block; tapping passes the block's
            // MarketContentBlockUri to the page-level command.
            bigImageCard.SetBinding(BigImageCardView.HeaderProperty, nameof(MarketContentBlockModel.Header));
            bigImageCard.SetBinding(BigImageCardView.ImageCommandProperty, new Binding("ViewModel.GoToUriCommand", source: this));
            bigImageCard.SetBinding(BigImageCardView.ImageCommandParameterProperty, nameof(MarketContentBlockModel.MarketContentBlockUri));
            bigImageCard.SetBinding(BigImageCardView.ImageUriProperty, nameof(MarketContentBlockModel.ImageUri));
            return bigImageCard;
        });
    }

    private Label CreatePullToRefreshLabel()
    {
        var label = new Label
        {
            Text = "Pull to Refresh",
            FontSize = 12,
            FontFamily = "CentraSelvelix-Book",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        // The color is looked up once, when the label is built, so it does not follow later
        // resource changes. A missing key or a non-Color value gives null.
        label.TextColor = FindResource("SecondaryForegroundLight") as Color;
        return label;
    }

    /// <summary>
    /// Looks in the page's resources first, so a page entry overrides an application entry with the
    /// same key. If neither dictionary has the key, it returns null.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        // The null-conditional guards the case where there is no current Application.
        if (Microsoft.Maui.Controls.Application.Current?.Resources != null && Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}

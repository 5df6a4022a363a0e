/*
 * Code-behind for the market home tab page. Cards for icon presets are built in code through a
 * data template: card content binds to each block item, while its commands bind back to the page's
 * view model. A welcome block is added only when the view model's first-time flag is set. The back
 * button is intercepted while no start menu item is selected.
 */
using OblaDor.Maui.Controls;
using OblaDor.Maui.Helpers.Collections;
using OblaDor.Maui.Helpers.Collections.SelectableTemplateCarousel;
using OblaDor.Maui.Helpers.Converters;
using OblaDor.Maui.Helpers.Extensions;
using OblaDor.Maui.Helpers.Pages.base0;
using OblaDor.Maui.Messages;
using OblaDor.Maui.Models;
using OblaDor.Maui.Resources.Styles;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FFImageLoading.Maui;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Layouts;
using static OblaDor.Maui.Helpers.MessagingCenterKeys;
using static Microsoft.Maui.Controls.GestureRecognizer;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
    MarketHomeWelcomeBlockView? WelcomeBlock;
    /// <summary>
    /// Serves as the explicit binding source, so command paths resolve against the page's ViewModel
    /// rather than the card's own item context.
    /// </summary>
    MarketHomeTabPage ThisMarketHomeTabPage => this;

    /// <summary>
    /// Reads the border color from application resources at construction, so Application.Current
    /// must already exist when the page is created.
    /// </summary>
    private HSeparator MySetupHSeparator = new HSeparator { Color = ((Color)Application.Current!.Resources[Colors.BorderColor]).WithSaturation(1), Margin = new Thickness(0) };
    private DataTemplate IconPresetsCardViewDataTemplate;

    /// <summary>
    /// Factory behind the data template, called once per realized item, so each item gets its own
    /// card and bindings.
    /// </summary>
    object CreateIconPresetsCardView()
    {
        var iconPresetsCardView = new IconPresetsCardView
        {
            Padding = new Thickness(12, 0, 0, 0)
        };

        iconPresetsCardView.SetBinding(IconPresetsCardView.HeaderProperty, new Binding(nameof(MarketContentBlockModel.Header)));
        iconPresetsCardView.SetBinding(IconPresetsCardView.UriTextProperty, new Binding(nameof(MarketContentBlockModel.UriText)));
        // The command comes from the page's view model, but its parameter at the next binding
        // comes from the item's MarketContentBlockUri.
        iconPresetsCardView.SetBinding(IconPresetsCardView.CtaCommandProperty, new Binding($"{nameof(ViewModel)}.{nameof(ViewModel.GoToUriCommand)}", source: ThisMarketHomeTabPage));
        iconPresetsCardView.SetBinding(IconPresetsCardView.CtaCommandParameterProperty, new Binding(nameof(MarketContentBlockModel.MarketContentBlockUri)));
        iconPresetsCardView.SetBinding(IconPresetsCardView.IconPresetsProperty, new Binding(nameof(MarketContentBlockModel.IconPresets)));
        iconPresetsCardView.SetBinding(IconPresetsCardView.TappedIconPresetCommandProperty, new Binding($"{nameof(ViewModel)}.{nameof(ViewModel.GoToIconPresetCommand)}", source: ThisMarketHomeTabPage));

        return iconPresetsCardView;
    }

    public MarketHomeTabPage(MarketHomeTabViewModel vm) : base(vm)
    {
        // Created before InitializeComponent, so the template exists by the time the markup is
        // loaded.
        IconPresetsCardViewDataTemplate = new DataTemplate(CreateIconPresetsCardView);

        InitializeComponent();

        BackgroundColor = ColorExtensions.TertiaryBackgroundColor;

        if (vm.IsWelcomeFirstTimeParameter == true)
        {
            WelcomeBlock = new MarketHomeWelcomeBlockView();
            BlocksContentView.Children.Add(WelcomeBlock);
        }

    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the press, and the command is started without awaiting it; the
        // default back handling runs only otherwise.
        if (ViewModel != null && ViewModel.HasAtStartMenuFlyoutItemSelected == false)
        {
            // At this scenario, don't use default behavior (close or backward). We need to do a soft 'returning'!
            _ = ViewModel.SideRootOutletSelectOptionOrCleanNavUriCommand.ExecuteAsync(true);
            return true;
        }

        return base.OnBackButtonPressed();
    }

    //  for ListView
    private void ItemTemplateSelector_TemplateReassigned(object sender, TemplateReassignedEventArgs e)
    {
        // Only ControlTemplate assignments are handled; other template kinds are ignored.
        if (e.NewTemplate is ControlTemplate controlTemplate)
        {
            if (((ContentPresenter)controlTemplate.CreateContent()).Content is SubjectCarouselBannerView carouselBanner)
                carouselBanner.IsUserInteractionEnabled = true;
        }
    }
}

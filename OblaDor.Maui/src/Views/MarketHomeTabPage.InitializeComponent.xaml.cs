/*
 * Builds the market home page in code, registering its templates and converters as page resources,
 * then laying out a four-row grid: title bar, sync progress bar, pull-to-refresh content list and
 * tab bar.
 */
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Converters;
using OblaDor.Maui.Selectors;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Syncfusion.Maui.Toolkit.PullToRefresh;


namespace OblaDor.Maui.Views;


public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
    private MarketHomeTabPage ThisMarketHomeTabPage;
    private SfPullToRefresh PullToRefresh;

    /// <summary>
    /// Colour lookups fall through to application resources, because the page's replaced resource
    /// dictionary holds only templates and converters.
    /// </summary>
    private void InitializeComponent()
    {
        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("ThisMarketHomeTabPage", this);
        StyleId ??= "ThisMarketHomeTabPage";
        ThisMarketHomeTabPage = this;

        object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            var application = Microsoft.Maui.Controls.Application.Current;
            return application != null && application.Resources.TryGetValue(key, out value) ? value : null;
        }

        var unknownTemplate = new DataTemplate(new UnknownBlockTemplateLoader { root = this }.LoadDataTemplate);
        var marketPlansTemplate = new DataTemplate(new ContentBlockCardTemplateLoader { root = this }.LoadDataTemplate);
        var iconPresetsTemplate = new DataTemplate(new IconPresetsTemplateLoader { root = this }.LoadDataTemplate);
        var bigImageTemplate = new DataTemplate(new BigImageBlockTemplateLoader { root = this }.LoadDataTemplate);
        var featuredContentTemplate = new DataTemplate(new FeaturedContentBlockTemplateLoader { root = this }.LoadDataTemplate);
        var marketPlanCtaTemplate = new DataTemplate(new BigImageCardTemplateLoader { root = this }.LoadDataTemplate);

        var templateSelector = new MarketContentBlockTemplateSelector
        {
            DefaultTemplate = unknownTemplate,
            MarketPlansTemplate = marketPlansTemplate,
            IconPresetsTemplate = iconPresetsTemplate,
            BigImageTemplate = bigImageTemplate,
            FeaturedContentTemplate = featuredContentTemplate,
            MarketPlanCtaTemplate = marketPlanCtaTemplate
        };
        var syncStatusConverter = new OneShotSyncStatusToProgressDoubleConverter();
        var allTrueConverter = new VariableMultiValueConverter { ConditionType = MultiBindingCondition.All };
        var anyTrueConverter = new VariableMultiValueConverter { ConditionType = MultiBindingCondition.Any };

        Resources = new ResourceDictionary
        {
            { "UnknownTemplate", unknownTemplate },
            { "MarketPlansTemplate", marketPlansTemplate },
            { "IconPresetsTemplate", iconPresetsTemplate },
            { "BigImageTemplate", bigImageTemplate },
            { "FeaturedContentTemplate", featuredContentTemplate },
            { "InvertedBoolConverter", new InvertedBoolConverter() },
            { "MarketPlanCtaTemplate", marketPlanCtaTemplate },
            { "MarketContentBlockTemplateSelector", templateSelector },
            { "OneShotSyncStatusToProgressDoubleConverter", syncStatusConverter },
            { "AllTrueConverter", allTrueConverter },
            { "AnyTrueConverter", anyTrueConverter }
        };

        SetBinding(TitleProperty, new Binding("MarketViewModel.MarketId", stringFormat: "{0} - Home"));
        SetValue(BackgroundColorProperty, FindResource("SecondaryBackgroundLight"));

        var layoutGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        layoutGrid.SetValue(BackgroundColorProperty, FindResource("PrimaryBackgroundLight"));

        var busyIndicator = new ActivityIndicator
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(busyIndicator, 0);
        Grid.SetColumn(busyIndicator, 0);
        Grid.SetRowSpan(busyIndicator, 4);
        busyIndicator.SetBinding(IsVisibleProperty, new MultiBinding
        {
            Converter = anyTrueConverter,
            Bindings =
            {
                new Binding("IsBusy"),
                new Binding("IsMarketContentBlocksQueryRefreshing"),
                new Binding("IsMarketPlanItemCardsQueryRefreshing")
            }
        });
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new MultiBinding
        {
            Converter = anyTrueConverter,
            Bindings =
            {
                new Binding("IsBusy"),
                new Binding("IsMarketContentBlocksQueryRefreshing"),
                new Binding("IsMarketPlanItemCardsQueryRefreshing")
            }
        });
        layoutGrid.Children.Add(busyIndicator);

        var titleBar = new FakeTitleBarView();
        Grid.SetRow(titleBar, 0);
        titleBar.SetBinding(FakeTitleBarView.UserInitialsProperty, new Binding("UserInitials"));
        titleBar.SetBinding(FakeTitleBarView.UserIsVisibleProperty, new Binding("UserIsVisible"));
        titleBar.SetBinding(FakeTitleBarView.SelectedMarketIdProperty, new Binding("SelectedMarketId"));
        titleBar.SetBinding(FakeTitleBarView.MarketLogoUrlProperty, new Binding("MarketLogoUrl"));
        titleBar.SetBinding(FakeTitleBarView.BackCommandProperty, new Binding("BackCommand"));
        titleBar.SetBinding(FakeTitleBarView.ShowScanAndGoCommandProperty, new Binding("ShowScanAndGoCommand"));
        titleBar.SetBinding(FakeTitleBarView.ShowProfileCommandProperty, new Binding("ShowProfileCommand"));
        layoutGrid.Children.Add(titleBar);

        var syncProgressBar = new ProgressBar();
        Grid.SetRow(syncProgressBar, 1);
        syncProgressBar.SetBinding(IsVisibleProperty, new Binding("IsRefreshing"));
        syncProgressBar.SetBinding(ProgressBar.ProgressProperty, new Binding("OneShotSyncStatus", converter: syncStatusConverter));
        syncProgressBar.SetValue(ProgressBar.ProgressColorProperty, FindResource("OrangeBackgroundLight"));
        syncProgressBar.HeightRequest = 5;
        layoutGrid.Children.Add(syncProgressBar);

        PullToRefresh = new SfPullToRefresh();
        nameScope.RegisterName("PullToRefresh", PullToRefresh);
        PullToRefresh.StyleId ??= "PullToRefresh";
        Grid.SetRow(PullToRefresh, 2);
        PullToRefresh.TransitionMode = PullToRefreshTransitionType.SlideOnTop;
        PullToRefresh.SetBinding(SfPullToRefresh.IsRefreshingProperty, new Binding("IsRefreshing"));
        PullToRefresh.SetBinding(SfPullToRefresh.RefreshCommandProperty, new Binding("RefreshCommand"));
        PullToRefresh.SetValue(BackgroundColorProperty, FindResource("SecondaryBackgroundLight"));
        PullToRefresh.PullingViewTemplate = new DataTemplate(new PullingViewTemplateLoader { root = this }.LoadDataTemplate);
        PullToRefresh.RefreshingViewTemplate = new DataTemplate(new RefreshingViewTemplateLoader { root = this }.LoadDataTemplate);

        var contentBlocksView = new CollectionView
        {
            ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
            ItemTemplate = templateSelector,
            SelectionMode = SelectionMode.None,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never
        };
        contentBlocksView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("MarketContentBlocks"));

        var noInternetView = new NoInternetConnectionView();
        noInternetView.TryAgainTapped += Button_OnTryAgainClicked;
        noInternetView.SetBinding(IsVisibleProperty, new MultiBinding
        {
            Converter = allTrueConverter,
            Bindings =
            {
                new Binding("IsNotBusy"),
                new Binding("IsMarketContentBlocksQueryNotRefreshing"),
                new Binding("IsMarketPlanItemCardsQueryNotRefreshing")
            }
        });
        contentBlocksView.EmptyView = noInternetView;

        var headerSpacer = new BoxView();
        headerSpacer.SetValue(BoxView.ColorProperty, FindResource("SecondaryBackgroundLight"));
        headerSpacer.HeightRequest = DeviceInfo.Platform == DevicePlatform.iOS ? 24d : 0d;
        contentBlocksView.Header = headerSpacer;

        contentBlocksView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 24 };

        PullToRefresh.PullableContent = contentBlocksView;
        layoutGrid.Children.Add(PullToRefresh);

        var tabBar = new FakeTabBarView();
        Grid.SetRow(tabBar, 3);
        tabBar.SetBinding(FakeTabBarView.SelectedTabProperty, new Binding("SelectedTab"));
        tabBar.SetBinding(FakeTabBarView.TabTappedCommandProperty, new Binding("TabTappedCommand"));
        layoutGrid.Children.Add(tabBar);

        Content = layoutGrid;
    }
}

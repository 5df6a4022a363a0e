namespace OblaDor.Maui.Views;

using System.Runtime.CompilerServices;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
#if ANDROID
using Android.Content;
using Android.Util;
#endif
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Shapes;
using ViewModels;
using static Microsoft.Maui.Controls.Grid;
using TextAlignment = Microsoft.Maui.TextAlignment;
using Application = Microsoft.Maui.Controls.Application;

/// <summary>
/// Base for bottom-sheet pages. It dims the page behind, slides its content up from the bottom and
/// pops itself from navigation when closed.
/// </summary>
public abstract class Drawer<TViewModel> : BaseContentPage<TViewModel>
    where TViewModel : BasePageModel
{
    /// <summary>
    /// Null means the drawer is sized to the usable screen height when it loads.
    /// </summary>
    public static readonly BindableProperty ContentHeightProperty = BindableProperty.Create(nameof(ContentHeight),
        typeof(double?), typeof(Drawer<TViewModel>), null, BindingMode.OneWay);

    public static readonly BindableProperty CloseOnSwipeProperty = BindableProperty.Create(nameof(CloseOnSwipe),
        typeof(bool), typeof(Drawer<TViewModel>), true, BindingMode.OneWay);

    public static readonly BindableProperty CloseButtonProperty = BindableProperty.Create(nameof(CloseButton),
        typeof(bool), typeof(Drawer<TViewModel>), false, BindingMode.OneWay);

    public static readonly BindableProperty DrawerColorProperty = BindableProperty.Create(nameof(DrawerColor),
        typeof(Color), typeof(Drawer<TViewModel>), null, BindingMode.OneWay);

    public static readonly BindableProperty ScrollableProperty = BindableProperty.Create(nameof(Scrollable),
        typeof(bool), typeof(Drawer<TViewModel>), false, BindingMode.OneWay);
    private readonly IAppNavigation _appNavigation;

    private const uint InitialPosition = 0;
    private const uint TopBarHeight = 30;

    private double positionY;

    private VerticalStackLayout backdropStack;
    private Border drawerContent;
    private Grid topBar;
    private VerticalStackLayout contentGrid;
    private bool _closing;

    protected Drawer(TViewModel baseViewModel,
        IExceptionHandlerService exceptionHandlerService,
        IAppNavigation appNavigation,
        ILogger<Drawer<TViewModel>> logger)
        : base(baseViewModel, exceptionHandlerService, logger)
    {
        _appNavigation = appNavigation;
        // Must run before DrawerColor is set below, because the DrawerColor branch of
        // OnPropertyChanged writes to drawerContent and topBar, which this template creates.
        ControlTemplate = CreateDrawerControlTemplate();
        BackgroundColor = Colors.Transparent;
        // Shown without the platform transition because the drawer runs its own fade and slide.
        // The transparent page background lets the previous page show behind the backdrop.
        Shell.SetPresentationMode(this, PresentationMode.ModalNotAnimated);
        DrawerColor = (Color)Application.Current.Resources["PrimaryBackgroundLight"];
    }

    public double? ContentHeight
    {
        get => (double?)GetValue(ContentHeightProperty);
        set => SetValue(ContentHeightProperty, value);
    }

    public bool CloseOnSwipe
    {
        get => (bool)GetValue(CloseOnSwipeProperty);
        set => SetValue(CloseOnSwipeProperty, value);
    }

    public bool CloseButton
    {
        get => (bool)GetValue(CloseButtonProperty);
        set => SetValue(CloseButtonProperty, value);
    }

    public Color DrawerColor
    {
        get => (Color)GetValue(DrawerColorProperty);
        set => SetValue(DrawerColorProperty, value);
    }

    public bool Scrollable
    {
        get => (bool)GetValue(ScrollableProperty);
        set => SetValue(ScrollableProperty, value);
    }

    private ControlTemplate CreateDrawerControlTemplate()
    {
        ControlTemplate controlTemplate = new(() =>
        {
            Grid templatedView = new()
            {
                BackgroundColor = Colors.Transparent
            };

            backdropStack = new VerticalStackLayout
            {
                Opacity = 0,
                Margin = new Thickness(0, -5, 0, 0),
                BackgroundColor = (Color)Application.Current.Resources["BackdropAppColorLight"]
            };

            TapGestureRecognizer backDropTap = new();
            backDropTap.Tapped += Backdrop_Tapped;
            backdropStack.GestureRecognizers.Add(backDropTap);

            drawerContent = new()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Stroke = Colors.Transparent,
                StrokeThickness = 0,
                HeightRequest = 0,
            };

            drawerContent.Loaded += Drawer_Loaded;

            PanGestureRecognizer panGestureRecognizer = new();
            panGestureRecognizer.PanUpdated += Drawer_Panning;
            drawerContent.GestureRecognizers.Add(panGestureRecognizer);

            drawerContent.StrokeShape = new RoundRectangle
            {
                CornerRadius = new CornerRadius(5, 5, 0, 0)
            };

            contentGrid = new VerticalStackLayout();

            topBar = new Grid
            {
                HeightRequest = TopBarHeight,
                ColumnDefinitions =
                [
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                ],
            };

            RoundRectangle roundRectangle = new()
            {
                WidthRequest = 50,
                HeightRequest = 9,
                CornerRadius = new CornerRadius(5),
                BackgroundColor = (Color)Application.Current.Resources["DarkerLightBackgroundColor"],
            };

            // The grab handle is shown only while swipe-to-close is on.
            roundRectangle.SetBinding(IsVisibleProperty,
                new Binding(nameof(CloseOnSwipe), source: RelativeBindingSource.TemplatedParent));

            topBar.Add(roundRectangle);
            // Column 1 is the middle of three equal columns, so the handle is centred across them.
            // The close button sits right-aligned in column 2.
            topBar.SetColumn(roundRectangle, 1);

            Border border = new()
            {
                HorizontalOptions = LayoutOptions.End,
                StrokeThickness = 0,
                Stroke = Colors.Transparent,

                HeightRequest = 30,
                WidthRequest = 30,
                Padding = new Thickness(6, 8, 8, 6),
            };

            TapGestureRecognizer closeButtonTapGesture = new();
            closeButtonTapGesture.Tapped += CloseButtonTap_Tapped;

            border.GestureRecognizers.Add(closeButtonTapGesture);

            border.Content = new Image
            {
                Source = new FontImageSource
                {
                    FontFamily = "Juniper",
                    Glyph = "\uE90C",
                    Size = 16,
                    Color = (Color)Application.Current.Resources["PrimaryForegroundLight"]
                }
            };

            border.SetBinding(IsVisibleProperty,
                new Binding(nameof(CloseButton), source: RelativeBindingSource.TemplatedParent));

            topBar.Add(border);
            topBar.SetColumn(border, 2);

            contentGrid.Add(topBar);

            drawerContent.Content = contentGrid;

            templatedView.Add(backdropStack);
            templatedView.Add(drawerContent);

            return templatedView;
        });

        return controlTemplate;
    }

    private double GetMaxHeight()
    {
#if ANDROID
        //https://stackoverflow.com/questions/55147961/xamarin-android-get-screen-size-without-virtual-button-bar
        int sbHeightValue = 0;
        int nbHeightValue = 0;

        #region Status Bar
        int resourceIdSb = Platform.CurrentActivity!.ApplicationContext!.Resources!.GetIdentifier("status_bar_height",
            "dimen", "android");

        sbHeightValue =
            Platform.CurrentActivity.ApplicationContext.Resources.GetDimensionPixelSize(resourceIdSb);
        #endregion

        #region Navigation Bar
        int resourceIdNb = Platform.CurrentActivity.ApplicationContext!.Resources!.GetIdentifier(
            "navigation_bar_height", "dimen", "android");

        nbHeightValue =
            Platform.CurrentActivity.ApplicationContext.Resources.GetDimensionPixelSize(resourceIdNb);
        #endregion

        // The resource sizes are in physical pixels, so the total is divided by density to get the
        // device-independent units MAUI layout uses.
        return (DeviceDisplay.Current.MainDisplayInfo.Height - sbHeightValue - nbHeightValue) /
               DeviceDisplay.Current.MainDisplayInfo.Density;
#else
        // Without Android's status and navigation bar resources the whole display height is used.
        return DeviceDisplay.Current.MainDisplayInfo.Height /
               DeviceDisplay.Current.MainDisplayInfo.Density;
#endif
    }

    public async Task Open()
    {
        // The backdrop dims to half opacity first, and only then does the panel slide up.
        await backdropStack.FadeTo(0.5, 250, Easing.CubicIn);
        await drawerContent.TranslateTo(0, 0, 400, Easing.SinOut);
    }

    private async void Drawer_Loaded(object sender, EventArgs e)
    {
        // When no height was set, the panel takes the full usable screen height and keeps it for
        // the rest of its life. Example: 2400 px display, 63 px status bar, 126 px navigation bar,
        // density 2.625 gives (2400 - 63 - 126) / 2.625 ≈ 842.
        ContentHeight ??= GetMaxHeight();
        drawerContent.HeightRequest = ContentHeight.Value;
        // Starts pushed down by its own height so it sits fully below the screen until Open slides
        // it to 0.
        drawerContent.TranslationY = ContentHeight.Value;

        if (Scrollable)
        {
            ScrollView scroll = new()
            {
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = ContentHeight.Value - 30,
                Content = new ContentPresenter()
            };

            // The page's own Content is presented here, below the top bar, so it appears inside
            // the panel.
            contentGrid.Add(scroll);
        }
        else
        {
            contentGrid.Add(new ContentPresenter());
        }

        await Open();
    }

    private async void Backdrop_Tapped(object? sender, TappedEventArgs e) => await CloseAsync();

    public async Task CloseAsync()
    {
        // A backdrop tap, a swipe and the close button can all trigger this. The flag is never
        // cleared, so each instance animates out and pops only once.
        if (_closing)
        {
            return;
        }

        _closing = true;

        // Returns the panel to its off-screen starting offset, which mirrors Drawer_Loaded.
        await drawerContent.TranslateTo(0, InitialPosition + ContentHeight!.Value, 400, Easing.SinOut);
        await backdropStack.FadeTo(0, 250, Easing.CubicOut);

        _appNavigation.Pop();
    }

    private async void Drawer_Panning(object? sender, PanUpdatedEventArgs e)
    {
        if (!CloseOnSwipe)
        {
            return;
        }

        switch (e.StatusType)
        {
            case GestureStatus.Running:

                positionY = e.TotalY;

                // A drag above the open position is ignored and the offset is reset, so the panel
                // never rises past where it rests.
                if (positionY >= InitialPosition)
                {
                    drawerContent.TranslationY = positionY;
                }
                else
                {
                    positionY = InitialPosition;
                }

                break;

            case GestureStatus.Completed:

                // Cleared so the next drag starts from the open position.
                positionY = InitialPosition;

                // Released more than a third of the way down closes the drawer. Example: height
                // 600 closes at 200 or more. Otherwise Open snaps it back, and the backdrop stays
                // at 0.5.
                if (drawerContent.TranslationY >= ContentHeight!.Value / 3)
                {
                    await CloseAsync();
                    return;
                }

                await Open();

                break;
        }
    }

    private async void CloseButtonTap_Tapped(object? sender, TappedEventArgs e) => await CloseAsync();

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        if (propertyName.Equals(nameof(DrawerColor)))
        {
            drawerContent.BackgroundColor = DrawerColor;
            topBar.BackgroundColor = drawerContent.BackgroundColor;
        }

        base.OnPropertyChanged(propertyName);
    }
}

/*
 * A MAUI content view that serves as a custom title bar. It exposes bindable properties so a host
 * page can pass in market, user, title, logo and command values, and the markup loaded by
 * InitializeComponent can bind to them. Each value lives in a BindableProperty store and is read
 * and written through GetValue and SetValue. IsLogoVisible is computed from TitleText and
 * MarketLogoUrl, and it has no store of its own. A shared change callback on those two properties
 * raises its notification. The view only holds the commands, and the host supplies them.
 */
using System.Windows.Input;

namespace OblaDor.Maui.ViewsPartial;

public partial class FakeTitleBarView : ContentView
{
    /// <summary>
    /// Typed as object, so the host can bind an id of any type without conversion.
    /// </summary>
    public static readonly BindableProperty SelectedMarketIdProperty =
        BindableProperty.Create(nameof(SelectedMarketId), typeof(object), typeof(FakeTitleBarView));

    public object SelectedMarketId
    {
        get => GetValue(SelectedMarketIdProperty);
        set => SetValue(SelectedMarketIdProperty, value);
    }

    public static readonly BindableProperty UserProperty =
        BindableProperty.Create(nameof(User), typeof(object), typeof(FakeTitleBarView));

    public object User
    {
        get => GetValue(UserProperty);
        set => SetValue(UserProperty, value);
    }

    public static readonly BindableProperty UserInitialsProperty =
        BindableProperty.Create(nameof(UserInitials), typeof(string), typeof(FakeTitleBarView));

    public string UserInitials
    {
        // With no default given, this returns null until a value is set.
        get => (string)GetValue(UserInitialsProperty);
        set => SetValue(UserInitialsProperty, value);
    }

    public static readonly BindableProperty ShowProfileCommandProperty =
        BindableProperty.Create(nameof(ShowProfileCommand), typeof(ICommand), typeof(FakeTitleBarView));

    public ICommand ShowProfileCommand
    {
        get => (ICommand)GetValue(ShowProfileCommandProperty);
        set => SetValue(ShowProfileCommandProperty, value);
    }

    public static readonly BindableProperty BackCommandProperty =
        BindableProperty.Create(nameof(BackCommand), typeof(ICommand), typeof(FakeTitleBarView));

    public ICommand BackCommand
    {
        get => (ICommand)GetValue(BackCommandProperty);
        set => SetValue(BackCommandProperty, value);
    }

    public static readonly BindableProperty ShowScanAndGoCommandProperty =
        BindableProperty.Create(nameof(ShowScanAndGoCommand), typeof(ICommand), typeof(FakeTitleBarView));

    public ICommand ShowScanAndGoCommand
    {
        get => (ICommand)GetValue(ShowScanAndGoCommandProperty);
        set => SetValue(ShowScanAndGoCommandProperty, value);
    }

    public static readonly BindableProperty AppStateProperty =
        BindableProperty.Create(nameof(AppState), typeof(object), typeof(FakeTitleBarView));

    public object AppState
    {
        get => GetValue(AppStateProperty);
        set => SetValue(AppStateProperty, value);
    }

    /// <summary>
    /// The default is false, so the user area stays hidden until the host sets this.
    /// </summary>
    public static readonly BindableProperty UserIsVisibleProperty =
        BindableProperty.Create(nameof(UserIsVisible), typeof(bool), typeof(FakeTitleBarView), false);

    public bool UserIsVisible
    {
        get => (bool)GetValue(UserIsVisibleProperty);
        set => SetValue(UserIsVisibleProperty, value);
    }

    /// <summary>
    /// Null and empty count the same here. For example, a TitleText of "" with a MarketLogoUrl of
    /// "logo.png" gives true, and any non-empty title gives false.
    /// </summary>
    public bool IsLogoVisible => string.IsNullOrEmpty(TitleText) && !string.IsNullOrEmpty(MarketLogoUrl);

    /// <summary>
    /// The callback is shared by TitleText and MarketLogoUrl. Bindings to the computed
    /// IsLogoVisible are re-evaluated only because it is re-announced here.
    /// </summary>
    private static void OnTitleTextOrLogoChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        if (bindable is FakeTitleBarView view)
        {
            view.OnPropertyChanged(nameof(IsLogoVisible));
        }
    }

    public static readonly BindableProperty TitleTextProperty =
        BindableProperty.Create(nameof(TitleText), typeof(string), typeof(FakeTitleBarView), propertyChanged: OnTitleTextOrLogoChanged);

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set => SetValue(TitleTextProperty, value);
    }

    public static readonly BindableProperty MarketLogoUrlProperty =
        BindableProperty.Create(nameof(MarketLogoUrl), typeof(string), typeof(FakeTitleBarView), propertyChanged: OnTitleTextOrLogoChanged);

    public string MarketLogoUrl
    {
        get => (string)GetValue(MarketLogoUrlProperty);
        set => SetValue(MarketLogoUrlProperty, value);
    }

    public FakeTitleBarView()
    {
        // Builds the layout from the view's markup.
        InitializeComponent();
    }
}

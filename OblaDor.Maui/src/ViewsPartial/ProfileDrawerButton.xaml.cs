namespace OblaDor.Maui.ViewsPartial;

/// <summary>
/// A row of the profile drawer: a glyph of the Juniper icon font and a caption. Taps are handled by
/// the gesture recognizers the page adds; Background is the inherited property.
/// </summary>
public partial class ProfileDrawerButton : ContentView
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(ProfileDrawerButton));

    public string? Text
    {
        get => (string?)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// The glyph, as a string of one character (for example "&#xE9EF;" in XAML).
    /// </summary>
    public static readonly BindableProperty IconProperty =
        BindableProperty.Create(nameof(Icon), typeof(string), typeof(ProfileDrawerButton));

    public string? Icon
    {
        get => (string?)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public ProfileDrawerButton()
    {
        InitializeComponent();
    }
}

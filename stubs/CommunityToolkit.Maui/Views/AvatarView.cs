// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: the avatar (initials in a rounded border).
using Microsoft.Maui.Controls.Shapes;

namespace CommunityToolkit.Maui.Views;

public class AvatarView : Border
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(AvatarView), "?",
            propertyChanged: (b, _, n) => ((AvatarView)b).label.Text = (string?)n);

    public static readonly BindableProperty FontFamilyProperty =
        BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(AvatarView), null,
            propertyChanged: (b, _, n) => ((AvatarView)b).label.FontFamily = (string?)n);

    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(double), typeof(AvatarView), 14d,
            propertyChanged: (b, _, n) => ((AvatarView)b).label.FontSize = (double)n);

    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AvatarView), Colors.Black,
            propertyChanged: (b, _, n) => ((AvatarView)b).label.TextColor = (Color?)n);

    public static readonly BindableProperty CornerRadiusProperty =
        BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(AvatarView), new CornerRadius(24),
            propertyChanged: (b, _, n) => ((AvatarView)b).StrokeShape = new RoundRectangle { CornerRadius = (CornerRadius)n });

    readonly Label label = new()
    {
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
        HorizontalTextAlignment = TextAlignment.Center,
        VerticalTextAlignment = TextAlignment.Center,
    };

    /// <summary>
    /// The toolkit's AvatarView defaults to a 48 by 48 size and can show an image; this stub sets
    /// no size and shows only the text label.
    /// </summary>
    public AvatarView()
    {
        label.Text = Text;
        label.FontSize = FontSize;
        label.TextColor = TextColor;
        // The toolkit's avatar draws a border one unit wide by default; this stub draws none.
        StrokeThickness = 0;
        StrokeShape = new RoundRectangle { CornerRadius = CornerRadius };
        Content = label;
    }

    public string? Text { get => (string?)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string? FontFamily { get => (string?)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
}

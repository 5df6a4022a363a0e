// Stand-in for Syncfusion.Maui.Toolkit (not served here), written from the app's calls: the carousel on MAUI's CarouselView.
using System.Runtime.CompilerServices;

namespace Syncfusion.Maui.Toolkit.Carousel;

public enum ViewMode
{
    Default,
    Linear,
}

/// <summary>
/// A <see cref="CarouselView"/> whose <see cref="SelectedIndex"/> follows <see cref="CarouselView.Position"/> both ways.
/// Item spacing, peek, looping and swiping map onto the CarouselView's own settings; the rest is kept, not drawn.
/// </summary>
public class SfCarousel : CarouselView
{
    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfCarousel), 0, BindingMode.TwoWay,
            propertyChanged: (b, _, n) => ((SfCarousel)b).Position = (int)n);

    /// <summary>
    /// ItemHeight and ItemWidth are only stored in this stub and never size the items. Syncfusion's
    /// SfCarousel lays out each item at these dimensions.
    /// </summary>
    public static readonly BindableProperty ItemHeightProperty =
        BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(SfCarousel), 300d);

    public static readonly BindableProperty ItemWidthProperty =
        BindableProperty.Create(nameof(ItemWidth), typeof(double), typeof(SfCarousel), 150d);

    public static readonly BindableProperty GestureTargetViewsCollectionProperty =
        BindableProperty.Create(nameof(GestureTargetViewsCollection), typeof(object), typeof(SfCarousel));

    readonly LinearItemsLayout layout = new(ItemsLayoutOrientation.Horizontal)
    {
        SnapPointsType = SnapPointsType.MandatorySingle,
        SnapPointsAlignment = SnapPointsAlignment.Center,
    };

    public SfCarousel()
    {
        ItemsLayout = layout;
        Loop = false; // cycles only when IsCyclical is set
    }

    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }
    public double ItemWidth { get => (double)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }
    public object? GestureTargetViewsCollection
    {
        get => GetValue(GestureTargetViewsCollectionProperty);
        set => SetValue(GestureTargetViewsCollectionProperty, value);
    }

    public int ItemSpacing { get => (int)layout.ItemSpacing; set => layout.ItemSpacing = value; }
    public double PeekValue { get => PeekAreaInsets.Left; set => PeekAreaInsets = new Thickness(value, 0); }
    public bool IsCyclical { get => Loop; set => Loop = value; }
    public bool IsScrollingEnabled { get => IsSwipeEnabled; set => IsSwipeEnabled = value; }
    public ViewMode ViewMode { get; set; }
    public bool IsCenterOnScroll { get; set; }
    public bool InfiniteScrolling { get; set; }
    public bool IsAutoScrolling { get; set; }
    public bool IsScrollBarVisible { get; set; }
    public bool IsLooping { get; set; }
    public int Duration { get; set; }
    public bool EnableHeuristicItemHeight { get; set; }

    public event EventHandler<EventArgs>? SelectionChanged;

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == PositionProperty.PropertyName)
        {
            SelectedIndex = Position;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

// Stand-in for Syncfusion.Maui.Toolkit (not served here), written from the app's calls: pull-to-refresh on MAUI's RefreshView.
using System.Windows.Input;

namespace Syncfusion.Maui.Toolkit.PullToRefresh;

public enum PullToRefreshTransitionType
{
    SlideOnTop,
    Push,
}

/// <summary>
/// A <see cref="RefreshView"/>: <see cref="PullableContent"/> is its content and <see cref="RefreshCommand"/> its command,
/// so setting <see cref="RefreshView.IsRefreshing"/> (by a pull or by <see cref="StartRefreshing"/>) runs the command.
/// The templates, sizes and thresholds are kept but not drawn (the stock refresh indicator is).
/// </summary>
[ContentProperty(nameof(PullableContent))]
public class SfPullToRefresh : RefreshView
{
    public static readonly BindableProperty RefreshCommandProperty =
        BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(SfPullToRefresh), null,
            propertyChanged: (b, _, n) => ((SfPullToRefresh)b).Command = (ICommand?)n);

    public ICommand? RefreshCommand
    {
        get => (ICommand?)GetValue(RefreshCommandProperty);
        set => SetValue(RefreshCommandProperty, value);
    }

    public View? PullableContent
    {
        get => Content;
        set => Content = value;
    }

    public PullToRefreshTransitionType TransitionMode { get; set; }
    public DataTemplate? PullingViewTemplate { get; set; }
    public DataTemplate? RefreshingViewTemplate { get; set; }
    public double RefreshViewHeight { get; set; } = 48;
    public double RefreshViewWidth { get; set; } = 48;
    public double RefreshViewThreshold { get; set; }
    public double PullingThreshold { get; set; } = 200;

    public void StartRefreshing() => IsRefreshing = true;

    public void EndRefreshing() => IsRefreshing = false;
}

// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: the popup (v1–v11 shape, an Element).
using CommunityToolkit.Maui.Core;
using LayoutAlignment = Microsoft.Maui.Primitives.LayoutAlignment;

namespace CommunityToolkit.Maui.Views;

/// <summary>
/// A popup: its <see cref="Content"/> is shown over a page by <see cref="PopupExtensions.ShowPopupAsync"/> (hosted in a
/// transparent modal page) and removed by <see cref="Close"/>/<see cref="CloseAsync"/>, raising <see cref="Opened"/> and
/// <see cref="Closed"/>.
/// </summary>
[ContentProperty(nameof(Content))]
public class Popup : Element
{
    public static readonly BindableProperty ContentProperty =
        BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup), null, propertyChanged: OnContentChanged);

    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

    static readonly List<Popup> open = [];
    TaskCompletionSource<object?>? result;
    ContentPage? host;

    public View? Content { get => (View?)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    public LayoutAlignment HorizontalOptions { get; set; } = LayoutAlignment.Center;
    public LayoutAlignment VerticalOptions { get; set; } = LayoutAlignment.Center;
    public Size Size { get; set; }
    public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;
    public bool IsOpen => result is not null;

    public event EventHandler<PopupOpenedEventArgs>? Opened;
    public event EventHandler<PopupClosedEventArgs>? Closed;

    internal static Popup? TopmostOpen
    {
        get { lock (open) return open.LastOrDefault(); }
    }

    public void Close(object? result = null) => _ = CloseAsync(result);

    public async Task CloseAsync(object? result = null, CancellationToken token = default)
    {
        token.ThrowIfCancellationRequested();
        var pending = this.result;
        if (pending is null)
            return;
        this.result = null;
        lock (open) open.Remove(this);

        var page = host;
        host = null;
        if (page is not null)
        {
            if (page.Navigation.ModalStack.Contains(page))
                await page.Navigation.PopModalAsync(false);
            page.Content = null;
            if (Content is { } content)
                AddLogicalChild(content);
        }

        Closed?.Invoke(this, new PopupClosedEventArgs(result, false));
        pending.TrySetResult(result);
    }

    /// <summary>Marks the popup open (moving its content into <paramref name="hostPage"/> when one is given) and raises Opened.</summary>
    internal Task<object?> Open(ContentPage? hostPage)
    {
        if (result is not null)
            throw new InvalidOperationException("The popup is already open.");
        result = new TaskCompletionSource<object?>();
        lock (open) open.Add(this);
        if (hostPage is not null && Content is { } content)
        {
            RemoveLogicalChild(content);
            hostPage.BindingContext = BindingContext;
            hostPage.Content = content;
            host = hostPage;
        }
        Opened?.Invoke(this, PopupOpenedEventArgs.Empty);
        return result.Task;
    }

    static void OnContentChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        var popup = (Popup)bindable;
        if (oldValue is View oldContent && oldContent.Parent == popup)
            popup.RemoveLogicalChild(oldContent);
        if (newValue is View newContent)
            popup.AddLogicalChild(newContent);
    }
}

public static class PopupExtensions
{
    /// <summary>Shows the popup over <paramref name="page"/>; the task ends with the result it is closed with.</summary>
    public static async Task<object?> ShowPopupAsync(this Page page, Popup popup, CancellationToken token = default)
    {
        var host = new ContentPage { BackgroundColor = Colors.Transparent };
        await page.Navigation.PushModalAsync(host, false);
        var closed = popup.Open(host);
        using (token.Register(() => popup.Close()))
            return await closed;
    }

    public static void ShowPopup(this Page page, Popup popup) => _ = page.ShowPopupAsync(popup);
}

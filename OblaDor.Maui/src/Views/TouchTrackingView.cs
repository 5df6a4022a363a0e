/*
 * Content view that rebroadcasts touches: callers pass a type-and-location TouchEventArgs to
 * OnTouchAction, which raises TouchAction for subscribers.
 */
using OblaDor.Maui.Controls;

namespace OblaDor.Maui.Views;

public class TouchTrackingView : ContentView
{
    public event EventHandler<TouchEventArgs> TouchAction;

    /// <summary>
    /// With no handler attached, the null-conditional invoke makes this a no-op.
    /// </summary>
    public void OnTouchAction(TouchEventArgs args) =>
        TouchAction?.Invoke(this, args);
}

public class TouchEventArgs : EventArgs
{
    public TouchActionType Type { get; set; }

    public Point Location { get; set; }
}

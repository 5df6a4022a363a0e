#if ANDROID
using Android.Views;
using OblaDor.Maui.Views;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using View = Android.Views.View;

namespace OblaDor.Maui.Handlers;

public class TouchTrackingViewHandler : ContentViewHandler
{
    protected override ContentViewGroup CreatePlatformView()
    {
        var platformView = base.CreatePlatformView();

        platformView!.Touch += OnTouch;

        return platformView;
    }

    private void OnTouch(object? sender, View.TouchEventArgs e)
    {
        if (VirtualView is not TouchTrackingView virtualView)
        {
            return;
        }

        if (e.Event is null)
        {
            return;
        }

        var action = e.Event.Action;
        var location = new Point(e.Event.GetX(), e.Event.GetY());

        var touchEventArgs = new TouchEventArgs
        {
            Type = action switch
            {
                MotionEventActions.Down => TouchActionType.Pressed,
                MotionEventActions.Move => TouchActionType.Moved,
                MotionEventActions.Up => TouchActionType.Released,
                MotionEventActions.Cancel => TouchActionType.Cancelled,
                _ => TouchActionType.Moved
            },
            Location = new Point(location.X / (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.Resources?.DisplayMetrics?.Density ?? 1),
                location.Y / (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.Resources?.DisplayMetrics?.Density ?? 1))
        };

        virtualView.OnTouchAction(touchEventArgs);
    }

    protected override void DisconnectHandler(ContentViewGroup platformView)
    {
        if (platformView is not null)
        {
            platformView.Touch -= OnTouch;
        }

        base.DisconnectHandler(platformView);
    }
}
#endif

/*
 * Android entry point: the launcher activity, which also opens for links using the "oblador"
 * scheme, sets up Couchbase Lite support and an edge-to-edge window, then lets MAUI build its
 * content. It also passes activity results to MSAL so interactive sign-in can finish, and the
 * application class builds the app through MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.View;

namespace OblaDor.Maui;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
[IntentFilter(new[] { Android.Content.Intent.ActionView }, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }, DataScheme = "oblador", AutoVerify = false)]
public class MainActivity : MauiAppCompatActivity {
    protected override void OnCreate(Bundle? savedInstanceState) {
        Couchbase.Lite.Support.Droid.Activate(this);

        // On API 30 and later the window draws behind the system bars. From Lollipop up to that
        // level, LayoutNoLimits and a transparent status bar give a similar layout.
        if ((int)Build.VERSION.SdkInt >= 30) {
            Window?.SetDecorFitsSystemWindows(false);
            WindowCompat.SetDecorFitsSystemWindows(Window, false);
        } else if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop) {
            Window?.SetFlags(Android.Views.WindowManagerFlags.LayoutNoLimits, Android.Views.WindowManagerFlags.LayoutNoLimits);
            Window?.SetStatusBarColor(Android.Graphics.Color.Transparent);
        }

        // The window is set up before base.OnCreate builds the MAUI content.
        base.OnCreate(savedInstanceState);
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data) {
        base.OnActivityResult(requestCode, resultCode, data);
        // MSAL uses these results to finish an interactive sign-in started from this activity.
        Microsoft.Identity.Client.AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
    }
}

[Application]
public class MainApplication : MauiApplication {
    public MainApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership)
        : base(handle, ownership) {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}

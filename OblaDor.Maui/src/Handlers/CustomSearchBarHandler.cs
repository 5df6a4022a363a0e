#if ANDROID
using System.Reflection;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Handlers;
using Color = Android.Graphics.Color;

namespace OblaDor.Maui.Handlers;

public class CustomSearchBarHandler : SearchBarHandler
{
    protected override AndroidX.AppCompat.Widget.SearchView CreatePlatformView()
    {
        var view = base.CreatePlatformView();

        view.SetBackgroundColor(Color.Transparent);
        view.SetPadding(0, 10, 0, 0);
        view.SetMinimumHeight(108);

        var layoutParams = new LinearLayout.LayoutParams(
            ViewGroup.LayoutParams.MatchParent,
            108
        );
        view.LayoutParameters = layoutParams;

        if (view.Context?.Resources is null)
        {
            return view;
        }

        var searchPlateResourceField =
            typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Id).GetField("search_plate");
        var searchPlateResourceId = (int)searchPlateResourceField?.GetValue(null)!;
        if (searchPlateResourceId == 0)
        {
            return view;
        }

        var searchEditDrawer = view.FindViewById<LinearLayout>(searchPlateResourceId);

        searchEditDrawer?.SetBackgroundColor(Color.White);

        var drawable = new GradientDrawable();

        drawable.SetColor(Color.White.ToArgb());
        drawable.SetCornerRadius(20);

        searchEditDrawer!.Background = drawable;
        searchEditDrawer.LayoutParameters = layoutParams;

        var searchSourceTextResourceField =
            typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Id).GetField("search_src_text");
        var searchSourceTextResourceId =
            (int)searchSourceTextResourceField?.GetValue(null)!;
        var searchText = view.FindViewById<TextView>(searchSourceTextResourceId);

        searchText?.SetTextColor(Color.Rgb(130, 129, 130));

        var searchMagIconResourceField =
            typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Id).GetField("search_mag_icon");
        var searchMagIconResourceId =
            (int)searchMagIconResourceField?.GetValue(null)!;
        var searchMagIcon = view.FindViewById<ImageView>(searchMagIconResourceId);

        searchMagIcon?.SetColorFilter(Color.Black, PorterDuff.Mode.SrcIn);

        searchMagIcon?.SetBackgroundColor(Color.Transparent);

        if (searchMagIcon?.Parent is ViewGroup parentLayout)
        {
            parentLayout.RemoveView(searchMagIcon);
        }

        searchEditDrawer?.AddView(searchMagIcon, 0);

        return view;
    }

    protected override void ConnectHandler(AndroidX.AppCompat.Widget.SearchView platformView)
    {
        base.ConnectHandler(platformView);
    }
}
#endif

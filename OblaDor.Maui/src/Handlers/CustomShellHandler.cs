/*
 * Customizes Android Shell navigation by routing bottom-bar taps and Plan subtab selections to an
 * injected tab handler, keyed by TabType. Bottom navigation taps go through a replacement
 * item-selected listener, which maps the menu title to a TabType. The renderer subscribes to Shell
 * navigation when Shell requests a bottom nav tracker. After a PlanAll or PlanScheduled route, it
 * searches the native view tree for tab layouts and attaches a TabSelected handler. Subtab picks
 * are debounced for 200 ms and then reported on the main thread. The tracker also restyles tab
 * titles and resizes the bar, and the section renderer turns off swiping between tabs.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using OblaDor.Maui.Enums;
using OblaDor.Maui.Exceptions;
using OblaDor.Maui.Interfaces;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Platform.Compatibility;
using Java.Lang;
using System.Timers;
using EventHandler = System.EventHandler;

namespace OblaDor.Maui.Handlers;

public class CustomShellHandler : ShellRenderer
{
    private readonly INavigationRouteManager _navigationRouteManager;
    private readonly ICustomTabHandler _customTabHandler;
    /// <summary>
    /// Layouts that already carry OnSubtabSelected, checked so repeated Plan navigations never
    /// attach the same handler twice.
    /// </summary>
    private readonly HashSet<TabLayout> _wiredTabLayouts;
    /// <summary>
    /// Pending debounce timer, replaced on each subtab selection and set to null once it fires.
    /// </summary>
    private System.Timers.Timer _debounceTimer;
    /// <summary>
    /// Read only when the timer fires, so only the last title chosen inside the 200 ms window is
    /// reported.
    /// </summary>
    private string _lastSelectedTab;

    /// <summary>
    /// Throws NavigationException when the application handler or MauiContext is not yet available.
    /// GetRequiredService throws if either interface is unregistered.
    /// </summary>
    public CustomShellHandler(Android.Content.Context context) : base(context)
    {
        var services = Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services
                       ?? throw new NavigationException("could not get service provider from MauiContext");

        _customTabHandler = services.GetRequiredService<ICustomTabHandler>();
        _navigationRouteManager = services.GetRequiredService<INavigationRouteManager>();
        _wiredTabLayouts = new HashSet<TabLayout>();
    }

    /// <summary>
    /// Shell may call this once per ShellItem, so the navigation hook must tolerate repeated calls.
    /// </summary>
    protected override IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(
        Microsoft.Maui.Controls.ShellItem shellItem)
    {
        HookIntoShellNavigation();
        return new CustomShellBottomNavViewAppearanceTracker(this, shellItem);
    }

    private void HookIntoShellNavigation()
    {
        // Throws when no Shell is current, because the subscription below needs one.
        ArgumentNullException.ThrowIfNull(Microsoft.Maui.Controls.Shell.Current, "Shell.Current");
        Microsoft.Maui.Controls.Shell.Current.Navigated -= OnShellNavigated; // Prevent duplicate subscriptions
        Microsoft.Maui.Controls.Shell.Current.Navigated += OnShellNavigated;
    }

    private void OnShellNavigated(object sender, Microsoft.Maui.Controls.ShellNavigatedEventArgs e)
    {
        var route = e.Current.Location.OriginalString;
        // May return null when the route matches no tab; other tab types leave subtabs unwired.
        var tabType = _navigationRouteManager.GetTabTypeForRoute(route);

        if (tabType!=null && (tabType == TabType.PlanAll || tabType == TabType.PlanScheduled))
        {
            // Queued on the Shell dispatcher instead of run inline, so the view search happens
            // after this event handler returns.
            Microsoft.Maui.Controls.Shell.Current.Dispatcher.Dispatch(() => WireUpSubtabs());
        }
    }

    private void WireUpSubtabs()
    {
        // Throws if the Shell has no handler or its platform view is not a ViewGroup.
        var viewGroup = Microsoft.Maui.Controls.Shell.Current?.Handler?.PlatformView as Android.Views.ViewGroup;
        ArgumentNullException.ThrowIfNull(viewGroup, nameof(viewGroup));

        var tabLayouts = FindTabLayouts(viewGroup);
        foreach (var tabLayout in tabLayouts)
        {
            // Layouts with fewer than two tabs are skipped now and checked again on the next Plan
            // navigation.
            if (tabLayout.TabCount >= 2 && !_wiredTabLayouts.Contains(tabLayout))
            {
                tabLayout.TabSelected += OnSubtabSelected;
                _wiredTabLayouts.Add(tabLayout);
            }
        }
    }

    /// <summary>
    /// Each selection restarts a 200 ms timer: picks at 0 ms and 150 ms yield a single
    /// OnTabSelected call, for the second title, at about 350 ms.
    /// </summary>
    private void OnSubtabSelected(object sender, TabLayout.TabSelectedEventArgs e)
    {
        var selectedTabText = e.Tab?.Text;
        // Untitled tabs neither update the title nor restart the timer.
        if (string.IsNullOrEmpty(selectedTabText))
        {
            return;
        }
        _lastSelectedTab = selectedTabText;
        // Cancels the callback still pending from an earlier selection.
        _debounceTimer?.Stop();
        _debounceTimer?.Dispose();

        _debounceTimer = new System.Timers.Timer(200); // 200ms debounce delay
        _debounceTimer.Elapsed += (s, args) =>
        {
            // Elapsed runs on a thread-pool thread, so the lookup and handler call are marshalled
            // to the main thread.
            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
            {
                var tabType = _navigationRouteManager.GetTabTypeByTitle(_lastSelectedTab);

                _customTabHandler.OnTabSelected(tabType);
            });
            _debounceTimer?.Dispose();
            // Cleared so the next selection has no stale timer to stop or dispose.
            _debounceTimer = null;
        };
        _debounceTimer.Start();
    }

    /// <summary>
    /// Depth-first walk in child order that does not descend into a found TabLayout and leaves out
    /// layouts with more than five tabs.
    /// </summary>
    private List<TabLayout> FindTabLayouts(Android.Views.ViewGroup viewGroup)
    {
        var tabLayouts = new List<TabLayout>();
        for (int i = 0; i < viewGroup.ChildCount; i++)
        {
            var child = viewGroup.GetChildAt(i);
            if (child is TabLayout tabLayout)
            {
                if (tabLayout.TabCount <= 5)
                {
                    tabLayouts.Add(tabLayout);
                }
                continue;
            }

            if (child is Android.Views.ViewGroup childGroup)
            {
                tabLayouts.AddRange(FindTabLayouts(childGroup));
            }
        }
        return tabLayouts;
    }

    protected override IShellSectionRenderer CreateShellSectionRenderer(
        Microsoft.Maui.Controls.ShellSection shellSection)
    {
        // Used for every section, so tab swiping is disabled everywhere in the Shell.
        return new CustomShellSectionRenderer(this);
    }
}

public class CustomShellBottomNavViewAppearanceTracker : ShellBottomNavViewAppearanceTracker
{
    private readonly Microsoft.Maui.Controls.Platform.Compatibility.IShellContext _shellContext;

    public CustomShellBottomNavViewAppearanceTracker(Microsoft.Maui.Controls.Platform.Compatibility.IShellContext shellContext,
        Microsoft.Maui.Controls.ShellItem shellItem) : base(shellContext, shellItem)
    {
        // Kept to build the item-selected listener each time the appearance is applied.
        _shellContext = shellContext;
    }

    /// <summary>
    /// Runs on every appearance update, replacing any previously set listener and re-styling every
    /// menu title.
    /// </summary>
    public override void SetAppearance(BottomNavigationView bottomView, Microsoft.Maui.Controls.IShellAppearanceElement appearance)
    {
        // Clicked on bottom nav tabs
        bottomView.SetOnItemSelectedListener(new CustomNavigationItemSelectedListener(_shellContext));

        // Set Custom Font ON TABS
        for (int i = 0; i < bottomView.Menu.Size(); i++)
        {
            var menuItem = bottomView.Menu.GetItem(i);
            if (menuItem == null)
            {
                continue;
            }
            // Covers the whole title with a bold span in the named font family at 30 px.
            // InclusiveInclusive spans every character.
            var spannableString = new SpannableStringBuilder(menuItem.TitleFormatted);
            spannableString.SetSpan(
                new TextAppearanceSpan(
                    "CentraSelvelix-Bold",
                    TypefaceStyle.Bold,
                    30,
                    null,
                    null),
                0,
                spannableString.Length(),
                SpanTypes.InclusiveInclusive);

            // The listener later calls ToString on TitleFormatted, which yields the plain text
            // without spans, so title lookup still matches.
            menuItem.SetTitle(spannableString);
        }

        // Padding in pixels: 50 left and right, 40 top and bottom.
        bottomView.SetPadding(50, 40, 50, 40);

        if (bottomView.LayoutParameters != null)
        {
            // The 250 px height is applied only when layout parameters already exist; otherwise
            // the bar keeps its default height.
            bottomView.LayoutParameters.Height = 250;
        }

        // Shell's own appearance is applied after the custom titles, padding and height.
        base.SetAppearance(bottomView, appearance);
    }
}

public class CustomShellSectionRenderer : ShellSectionRenderer
{
    public CustomShellSectionRenderer(Microsoft.Maui.Controls.Platform.Compatibility.IShellContext shellContext)
        : base(shellContext)
    {
    }

    public override Android.Views.View OnCreateView(LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);

        // Disable ViewPager2 swipe between tabs
        SetViewPager2UserInputEnabled(false);

        return view;
    }
}

/// <summary>
/// Resolves the same services as the renderer and throws the same NavigationException when no
/// MauiContext is available.
/// </summary>
public class CustomNavigationItemSelectedListener : Java.Lang.Object, NavigationBarView.IOnItemSelectedListener
{
    private readonly INavigationRouteManager _navigationRouteManager;
    private readonly ICustomTabHandler _customTabHandler;
    public CustomNavigationItemSelectedListener(Microsoft.Maui.Controls.Platform.Compatibility.IShellContext shellContext)
    {
        var services = Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services 
                       ?? throw new NavigationException("could not get service provider from MauiContext");

        _customTabHandler = services.GetRequiredService<ICustomTabHandler>();
        _navigationRouteManager = services.GetRequiredService<INavigationRouteManager>();
    }

    public bool OnNavigationItemSelected(IMenuItem item)
    {
        // A null title is passed through as null when the item has no formatted title.
        var tabType = _navigationRouteManager.GetTabTypeByTitle(item.TitleFormatted?.ToString());

        // Android shows the tapped item as selected only when this returns true.
        return _customTabHandler.OnTabSelected(tabType);
    }
}

using System.Diagnostics;
using System.Text.Json;

using Debug = System.Diagnostics.Debug;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketPlanTabPage : BaseMarketTabContentPage<MarketPlanTabViewModel>
{
    /// <summary>
    /// These are static, so every instance of the page shares one value, and only this class can
    /// set them.
    /// </summary>
    public static double ScreenWidth { get; private set; }
    public static double ScreenHeight { get; private set; }

    /// <summary>
    /// The view model is reached through the generic base page. The commands the XAML binds through
    /// ViewModel depend on that base supplying it.
    /// </summary>
    public MarketPlanTabPage()
    {
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        // The search and filter commands run first, each with a null parameter, and all before the
        // base call, so the page is reset before back navigation goes ahead.
        ViewModel.SearchExhibitorsNameCommand.Execute(null);
        ViewModel.ApplyExhibitorFilterCommand.Execute(null);
        ViewModel.SearchFeaturedItemsNameCommand.Execute(null);

        // This runs after the three commands so the exhibitor list is filtered against whatever
        // ExhibitorText holds once they have executed. Moving it above them would filter on the
        // search text from before the reset.
        ViewModel.FilterExhibitorsList(ViewModel.ExhibitorText);
        // The base result decides whether the back press counts as handled. The reset above
        // happens either way.
        return base.OnBackButtonPressed();
    }

     /// <summary>
     /// The catelog of exhibitors in the market buyer's search database; this is a comprehensive list of all the exhibitors for the entire marketplace taking place between the marketdatestart and marketdateend.  User is able to see all exhibitors (even exhibitors that are not showing up in her or his list of exhibitors that will be in their calendar).  It is like a table of contents for the marketplace.
     /// </summary>
    private async void OnMarketListTapped(object sender, EventArgs e)
    {
        // Ensure the event handler isn't null
        if (MarketListTap == null)
        {
            if (Debugger.IsAttached)
                Debug.WriteLine("MarketListTap is null.");
            // With no subscriber the tap is dropped silently. Nothing is logged unless a debugger
            // is attached.
            return;
        }

        // Retrieve the tapped item based on the sender
        var marketPlanItem = GetSelectedMarketPlanItem(sender);
        if (marketPlanItem == null)
        {
            if (Debugger.IsAttached)
                Debug.WriteLine("Failed to retrieve MarketPlanItem.");
            // A sender that yields no item ends the tap before any event arguments are built.
            return;
        }

        // Prepare the arguments for the event
        var tapEventArgs = new TapEventArgs
        {
            MarketPlanItem = marketPlanItem,
            MarketPage = MarketPageTab.VENDOR,
            MarketPlanPage = MarketPlanPageTab.VENDOR,
            MarketPlanHandling = MarketPlanTapped.MARKETVENDORSEARCH,
            MarketHandling = MarketTapped.MARKETPLANITEM,
        };

        // Create a cancellation token source for async operations if needed
        using var cts = new CancellationTokenSource();

        // Handle the event asynchronously, allowing for cancellation or timeout.
        // For more details, refer to:
        // https://learn.microsoft.com/en-us/dotnet/csharp/asynchronous-programming/cancel-async-tasks-after-a-period-of-time
        try
        {
            await MarketListTap(tapEventArgs, cts.Token);
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            if (Debugger.IsAttached)
                Debug.WriteLine($"Error handling market list tap: {ex.Message}");
        }
    }

    /// <summary>
    /// Handles tapping the heart symbol to favorite or remove a vendor from the user's Marketlist.
    /// </summary>
    private async void OnHeartTapped(object sender, EventArgs e)
    {
        // These handlers are async void, so an exception escaping them would reach the UI thread's
        // context. The catch keeps a failing subscriber from ending the app, and it logs only
        // while a debugger is attached.
        try
        {
            // Ensure the event handler isn't null
            if (HeartTap == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("HeartTapped event is null.");
                // This returns before the item is touched, so Visited is never flipped without a
                // subscriber to hear about it.
                return;
            }

            // Retrieve the tapped item based on the sender
            var marketPlanItem = GetSelectedMarketPlanItem(sender);
            if (marketPlanItem == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("Failed to get the selected vendor.");
                // This returns before the toggle, so an unresolved sender changes no state.
                return;
            }

            // Toggle the visited state
            marketPlanItem.Visited = !marketPlanItem.Visited;

            // Prepare the arguments for the event
            var tapEventArgs = new TapEventArgs
            {
                MarketPlanItem = marketPlanItem,
                MarketPage = MarketPageTab.MARKETPLAN,
                MarketPlanPage = MarketPlanPageTab.VENDOR,
                MarketPlanHandling = MarketPlanTapped.MARKETPLANHEART,
                MarketHandling = MarketTapped.MARKETPLANITEM,
            };

            // Create a cancellation token source for async operations if needed
            using var cts = new CancellationTokenSource();

            // Handle the event asynchronously, allowing for cancellation or timeout
            // For more details, refer to:
            // https://learn.microsoft.com/en-us/dotnet/csharp/asynchronous-programming/cancel-async-tasks-after-a-period-of-time
            await HeartTap(tapEventArgs, cts.Token);
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            if (Debugger.IsAttached)
                Debug.WriteLine($"Error handling heart tap: {ex.Message}");
        }
    }

    /// <summary>
    /// Handles tapping the copy symbol to copy a vendor to the user's Marketlist.
    /// </summary>
    private async void OnCopyTapped(object sender, EventArgs e)
    {
        // The try covers the whole handler, including the awaited subscriber, for the same async
        // void reason.
        try
        {
            // Ensure the event handler isn't null
            if (CopyTap == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("CopyTap event is null.");
                return;
            }

            // Retrieve the tapped item based on the sender
            var marketPlanItem = GetSelectedMarketPlanItem(sender);
            if (marketPlanItem == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("Failed to get the selected vendor.");
                // With no item found, CopyTap is not raised.
                return;
            }

            // Prepare the arguments for the event
            var tapEventArgs = new TapEventArgs
            {
                MarketPlanItem = marketPlanItem,
                MarketPage = MarketPageTab.MARKETPLAN,
                MarketPlanPage = MarketPlanPageTab.VENDOR,
                MarketPlanHandling = MarketPlanTapped.MARKETPLANCOPY,
                MarketHandling = MarketTapped.MARKETPLANITEM,
            };

            // Create a cancellation token source for async operations if needed
            using var cts = new CancellationTokenSource();

            // Handle the event asynchronously, allowing for cancellation or timeout
            // https://learn.microsoft.com/en-us/dotnet/csharp/asynchronous-programming/cancel-async-tasks-after-a-period-of-time
            await CopyTap(tapEventArgs, cts.Token);
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            if (Debugger.IsAttached)
                Debug.WriteLine($"Error handling copy tap: {ex.Message}");
        }
    }

    /// <summary>
    /// Handles tapping the delete or trash symbol to delete or trash a vendor from the user's Marketlist.
    /// </summary>
    private async void OnDeleteTapped(object sender, EventArgs e)
    {
        // The try covers the whole handler, including the awaited subscriber, for the same async
        // void reason.
        try
        {
            // Ensure the event handler isn't null
            if (DeleteTap == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("DeleteTap event is null.");
                return;
            }

            // Retrieve the tapped item based on the sender
            var marketPlanItem = GetSelectedMarketPlanItem(sender);
            if (marketPlanItem == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("Failed to get the selected vendor.");
                // This returns before Visible is cleared, so no item is hidden without being
                // reported.
                return;
            }

            // Set MarketPlanItem to not visible
            marketPlanItem.Visible = false;

            // Prepare the arguments for the event
            var tapEventArgs = new TapEventArgs
            {
                MarketPlanItem = marketPlanItem,
                MarketPage = MarketPageTab.MARKETPLAN,
                MarketPlanPage = MarketPlanPageTab.VENDOR,
                MarketPlanHandling = MarketPlanTapped.MARKETPLANDELETE,
                MarketHandling = MarketTapped.MARKETPLANITEM,
            };

            // Create a cancellation token source for async operations if needed
            using var cts = new CancellationTokenSource();

            // Handle the event asynchronously, allowing for cancellation or timeout
            // https://learn.microsoft.com/en-us/dotnet/csharp/asynchronous-programming/cancel-async-tasks-after-a-period-of-time
            await DeleteTap(tapEventArgs, cts.Token);
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            if (Debugger.IsAttached)
                Debug.WriteLine($"Error handling delete tap: {ex.Message}");
        }
    }

    /// <summary>
    /// Handles tapping the add to schedule vendor setting event.
    /// </summary>
    private async void OnAddToVendorSchedule(object sender, EventArgs e)
    {
        // The try covers the whole handler, including the awaited subscriber, for the same async
        // void reason.
        try
        {
            // Ensure the event handler isn't null
            if (ScheduleUpdate == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("ScheduleUpdate event is null.");
                return;
            }

            // Retrieve the tapped item based on the sender
            var marketPlanItem = GetSelectedMarketPlanItem(sender);
            if (marketPlanItem == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("Failed to get the selected vendor.");
                // This returns before HasVendorSchedule is set.
                return;
            }
            // The flag is set before ScheduleUpdate is raised. Add and remove send the same
            // handling values, so the handler tells them apart only by HasVendorSchedule.
            marketPlanItem.HasVendorSchedule = true;

            // Prepare the arguments for the event
            var tapEventArgs = new TapEventArgs
            {
                MarketPlanItem = marketPlanItem,
                MarketPage = MarketPageTab.VENDOR,
                MarketPlanPage = MarketPlanPageTab.VENDOR,
                MarketPlanHandling = MarketPlanTapped.MARKETPLANVENDORSCHEDULE,
                MarketHandling = MarketTapped.MARKETPLANDAYSCHEDULE,
            };

            // Create a cancellation token source for async operations if needed
            using var cts = new CancellationTokenSource();

            // Handle the event asynchronously, allowing for cancellation or timeout
            // https://learn.microsoft.com/en-us/dotnet/csharp/asynchronous-programming/cancel-async-tasks-after-a-period-of-time
            await ScheduleUpdate(tapEventArgs, cts.Token);
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            if (Debugger.IsAttached)
                Debug.WriteLine($"Error handling delete tap: {ex.Message}");
        }
    }

    /// <summary>
    /// Handles tapping the remove from schedule event.
    /// </summary>
    private async void OnRemoveFromVendorSchedule(object sender, EventArgs e)
    {
        try
        {
            // Ensure the event handler isn't null
            if (ScheduleUpdate == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("ScheduleUpdate event is null.");
                return;
            }

            // Retrieve the tapped item based on the sender
            var marketPlanItem = GetSelectedMarketPlanItem(sender);
            if (marketPlanItem == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("Failed to get the selected vendor.");
                // This returns before HasVendorSchedule is cleared.
                return;
            }
            // This mirrors the add path with the flag cleared. The event arguments match the add
            // path exactly, so HasVendorSchedule carries the only difference.
            marketPlanItem.HasVendorSchedule = false;

            // Prepare the arguments for the event
            var tapEventArgs = new TapEventArgs
            {
                MarketPlanItem = marketPlanItem,
                MarketPage = MarketPageTab.VENDOR,
                MarketPlanPage = MarketPlanPageTab.VENDOR,
                MarketPlanHandling = MarketPlanTapped.MARKETPLANVENDORSCHEDULE,
                MarketHandling = MarketTapped.MARKETPLANDAYSCHEDULE,
            };

            // Create a cancellation token source for async operations if needed
            using var cts = new CancellationTokenSource();

            // Handle the event asynchronously, allowing for cancellation or timeout
            // https://learn.microsoft.com/en-us/dotnet/csharp/asynchronous-programming/cancel-async-tasks-after-a-period-of-time
            await ScheduleUpdate(tapEventArgs, cts.Token);
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            if (Debugger.IsAttached)
                Debug.WriteLine($"Error handling delete tap: {ex.Message}");
        }
    }

    /// <summary>
    /// Handles tapping the add to schedule Day setting event.
    /// </summary>
    private async void OnAddToDaySchedule(object sender, EventArgs e)
    {
        try
        {
            // Ensure the event handler isn't null
            if (ScheduleUpdate == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("ScheduleUpdate event is null.");
                return;
            }

            // Retrieve the tapped item based on the sender
            var marketPlanItem = GetSelectedMarketPlanItem(sender);
            if (marketPlanItem == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("Failed to get the selected vendor.");
                // This returns before HasDaySchedule is set.
                return;
            }
            // The day-schedule flag is set before ScheduleUpdate is raised. The handler tells add
            // from remove only by HasDaySchedule, since the event arguments are identical.
            marketPlanItem.HasDaySchedule = true;

            // Prepare the arguments for the event
            var tapEventArgs = new TapEventArgs
            {
                MarketPlanItem = marketPlanItem,
                MarketPage = MarketPageTab.VENDOR,
                MarketPlanPage = MarketPlanPageTab.VENDOR,
                MarketPlanHandling = MarketPlanTapped.MARKETPLANDAYSCHEDULE,
                MarketHandling = MarketTapped.MARKETPLANDAYSCHEDULE,
            };

            // Create a cancellation token source for async operations if needed
            using var cts = new CancellationTokenSource();

            // Handle the event asynchronously, allowing for cancellation or timeout
            // https://learn.microsoft.com/en-us/dotnet/csharp/asynchronous-programming/cancel-async-tasks-after-a-period-of-time
            await ScheduleUpdate(tapEventArgs, cts.Token);
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            if (Debugger.IsAttached)
                Debug.WriteLine($"Error handling delete tap: {ex.Message}");
        }
    }

    /// <summary>
    /// Handles tapping the remove from schedule event.
    /// </summary>
    private async void OnRemoveFromDaySchedule(object sender, EventArgs e)
    {
        try
        {
            // Ensure the event handler isn't null
            if (ScheduleUpdate == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("ScheduleUpdate event is null.");
                return;
            }

            // Retrieve the tapped item based on the sender
            var marketPlanItem = GetSelectedMarketPlanItem(sender);
            if (marketPlanItem == null)
            {
                if (Debugger.IsAttached)
                    Debug.WriteLine("Failed to get the selected vendor.");
                // This returns before HasDaySchedule is cleared.
                return;
            }
            // This mirrors the add-to-day path with the flag cleared. Both raise ScheduleUpdate
            // with MARKETPLANDAYSCHEDULE.
            marketPlanItem.HasDaySchedule = false;

            // Prepare the arguments for the event
            var tapEventArgs = new TapEventArgs
            {
                MarketPlanItem = marketPlanItem,
                MarketPage = MarketPageTab.VENDOR,
                MarketPlanPage = MarketPlanPageTab.VENDOR,
                MarketPlanHandling = MarketPlanTapped.MARKETPLANDAYSCHEDULE,
                MarketHandling = MarketTapped.MARKETPLANDAYSCHEDULE,
            };

            // Create a cancellation token source for async operations if needed
            using var cts = new CancellationTokenSource();

            // Handle the event asynchronously, allowing for cancellation or timeout
            // https://learn.microsoft.com/en-us/dotnet/csharp/asynchronous-programming/cancel-async-tasks-after-a-period-of-time
            await ScheduleUpdate(tapEventArgs, cts.Token);
        }
        catch (Exception ex)
        {
            // Log any unexpected errors
            if (Debugger.IsAttached)
                Debug.WriteLine($"Error handling delete tap: {ex.Message}");
        }
    }
}

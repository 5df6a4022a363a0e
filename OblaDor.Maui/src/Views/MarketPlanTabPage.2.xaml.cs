/*
 * Keeps the market plan tab page in step with its view model: each subscription reads one
 * view-model property and copies its new value onto a named XAML control as text, image source,
 * visibility, checked state, items source, selected index or command. Values flow from the view
 * model to the controls, and user actions travel back only through the bound commands. Two
 * subscriptions also attach collection-changed handlers to the schedule and view-all collections.
 * Every subscription is registered in the constructor before InitializeComponent runs.
 */
using OblaDor.Maui.Constants;
using OblaDor.Maui.Helpers;
using Camera.MAUI;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolkit.SegmentedControl;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Core.Common;
namespace OblaDor.Maui.Views;

public partial class MarketPlanTabPage : BaseMarketTabContentPage<MarketPlanTabViewModel>
{

	/// <summary>
	/// The actions dereference the x:Name fields with !, so they depend on running only after
	/// InitializeComponent at the end of this constructor has assigned those fields.
	/// </summary>
	public MarketPlanTabPage()
	{

		this
			.WhenPropertyChanged(static b => (b.UserInitials, b != null), b => b.UserInitials!)
			.SubscribeAction(b => IdSnapshotAvatar!.MainText = b);

		this
			.WhenPropertyChanged(static b => (b.UserIsVisible, b != null), b => b.UserIsVisible)
			.SubscribeAction(b => IdSnapshotAvatar!.IsVisible = b);

		// The cover image is built from the market id rather than taken from a property, so id 42
		// loads "{OblaDorApiUrl}/markets/42/cover".
		this
			.WhenPropertyChanged(static b => (b.SelectedMarketId, b != null), b => b.SelectedMarketId)
			.SubscribeAction(async b => IdSnapshotBustImage!.Source = $"{ApiConstants.OblaDorApiUrl}/markets/{b}/cover");

		this
            .WhenPropertyChanged(static b => (b.MarketLogoUrl, b != null), b => b.MarketLogoUrl!)
			.SubscribeAction(b => IdMarketLogoImage!.Source = b);

		this
			.WhenPropertyChanged(static b => (b.BackCommand, b != null), b => b.BackCommand)
			.SubscribeAction(b => IdBackItem!.Command = b);

        this
            .WhenPropertyChanged(static b => (b.ShowScanAndGoCommand, b != null), b => b.ShowScanAndGoCommand)
            .SubscribeAction(b => IdScanSnapshotButtonItem!.Command = b);

        this
			.WhenPropertyChanged(static b => (b.ShowProfileCommand, b != null), b => b.ShowProfileCommand)
			.SubscribeAction(b => IdAccountSnapshotAvatar!.Command = b);

		// The All and Scheduled tab buttons are both given SelectSubTabCommand, so one command
		// handles taps on either sub tab.
		this
			.WhenPropertyChanged(static b => (b.SelectSubTabCommand, b != null), b => b.SelectSubTabCommand)
			.SubscribeAction(b => IdAllTabButton!.Command = b);

		// IsSubTabAllVisible drives both this button's checked state and, further down, the All
		// tab's visibility, so the button and the tab change together.
		this
			.WhenPropertyChanged(static b => (b.IsSubTabAllVisible, b != null), b => b.IsSubTabAllVisible)
			.SubscribeAction(b => IdAllTabButton!.IsChecked = b);

		this
			.WhenPropertyChanged(static b => (b.SelectSubTabCommand, b != null), b => b.SelectSubTabCommand)
			.SubscribeAction(b => IdScheduledTabButton!.Command = b);

		// Likewise, IsSubTabScheduledVisible sets both the Scheduled button's checked state and
		// the Scheduled tab's visibility.
		this
			.WhenPropertyChanged(static b => (b.IsSubTabScheduledVisible, b != null), b => b.IsSubTabScheduledVisible)
			.SubscribeAction(b => IdScheduledTabButton!.IsChecked = b);

		this
			.WhenPropertyChanged(static b => (b.IsSubTabScheduledVisible, b != null), b => b.IsSubTabScheduledVisible)
			.SubscribeAction(b => IdScheduledTab!.IsVisible = b);

		this
			.WhenPropertyChanged(static b => (b.ScheduleDays, b != null), b => b.ScheduleDays)
			.SubscribeAction(b => IdScheduleDiue!.ItemsSource = b);

		this
			.WhenPropertyChanged(static b => (b.SelectedIndex, b != null), b => b.SelectedIndex)
			.SubscribeAction(b => IdScheduleDiue!.SelectedIndex = b);

		this
			.WhenPropertyChanged(static b => (b.ShowSortTypeSelectorCommand, b != null), b => b.ShowSortTypeSelectorCommand)
			.SubscribeAction(b => IdSortOptionsIconButtonGestureRecognizer!.Command = b);

		// The null check skips a cleared property, and each non-null collection the view model
		// exposes gets the handler attached, so item changes reach
		// MyScheduleCollectionView_CollectionChanged.
		this
			.WhenPropertyChanged(static b => (b.MyScheduleCollectionItems, b != null), b => b.MyScheduleCollectionItems)
			.SubscribeAction((a, b) => {
				if(b is not null)
					b.CollectionChanged += MyScheduleCollectionView_CollectionChanged;
			});

		// IdSortOptionsLabel is also written by the AllPlansSortType subscription below, so the
		// label shows whichever of the two sort types changed last.
		this
			.WhenPropertyChanged(static b => (b.MySchedulePlansSortType, b != null), b => b.MySchedulePlansSortType)
			.SubscribeAction(b => IdSortOptionsLabel!.Text = $"{b.Bcp47Ext()}");

		this
			.WhenPropertyChanged(static b => (b.AddToPlanCommand, b != null), b => b.AddToPlanCommand)
			.SubscribeAction(b => IdOpenAddMenuIconGestureRecognizer!.Command = b);

		this
			.WhenPropertyChanged(static b => (b.IsSubTabAllVisible, b != null), b => b.IsSubTabAllVisible)
			.SubscribeAction(b => IdAllTab!.IsVisible = b);

		// BuildSearchContainer

		this
			.WhenPropertyChanged(static b => (b.SearchQuery, b != null), b => b.SearchQuery)
			.SubscribeAction(b => IdSearchEntry!.Text = $"{b}");

		this
			.WhenPropertyChanged(static b => (b.ShowSortTypeSelectorCommand, b != null), b => b.ShowSortTypeSelectorCommand)
			.SubscribeAction(b => IdSearchEntryGestureRecognizer!.Command = b);

		// Searching swaps two containers: true hides the search container and shows the search
		// background container, and false does the reverse.
		this
			.WhenPropertyChanged(static b => (b.Searching, b != null), b => b.Searching)
			.SubscribeAction(b => IdSearchContainer!.IsVisible = !b);

		// BuildSearchBackgroundContainer

		this
			.WhenPropertyChanged(static b => (b.Searching, b != null), b => b.Searching)
			.SubscribeAction(b => IdSearchBackgroundContainer!.IsVisible = b);

		// BuildSearchInputContainer

		this
			.WhenPropertyChanged(static b => (b.CancelSearchCommand, b != null), b => b.CancelSearchCommand)
			.SubscribeAction(b => IdSearchCancelTextButton!.Command = b);

		// BuildAllTab

		this
			.WhenPropertyChanged(static b => (b.ViewAllCollectionItems, b != null), b => b.ViewAllCollectionItems)
			.SubscribeAction((a, b) => {
				// Same pattern as the schedule list: each non-null view-all collection gets
				// ViewAllCollectionView_CollectionChanged attached.
				if (b is not null)
					b.CollectionChanged += ViewAllCollectionView_CollectionChanged;
			});

		this
			.WhenPropertyChanged(static b => (b.AllPlansSortType, b != null), b => b.AllPlansSortType)
			.SubscribeAction(b => IdSortOptionsLabel!.Text = $"{b.Bcp47Ext()}");

		this
			.WhenPropertyChanged(static b => (b.AddToPlanCommand, b != null), b => b.AddToPlanCommand)
			.SubscribeAction(b => IdOpenAddMenuIconGestureRecognizer!.Command = b);

		// IdTabBar receives both the selected tab and the command that runs when a tab is tapped.
		this
			.WhenPropertyChanged(static b => (b.SelectedTab, b != null), b => b.SelectedTab)
			.SubscribeAction(b => IdTabBar!.SelectedTab = b);

		this
			.WhenPropertyChanged(static b => (b.TabTappedCommand, b != null), b => b.TabTappedCommand)
			.SubscribeAction(b => IdTabBar!.TabTappedCommand = b);

		// Builds the XAML tree and assigns the named controls that the actions registered above
		// write to.
		InitializeComponent();
	}

}

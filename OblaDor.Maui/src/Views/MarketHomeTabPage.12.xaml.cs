/*
 * Sizes the page's collection views from screen and page dimensions whenever layout changes, and
 * routes block taps to the view model. A tap on a block other than SelectedItem goes to
 * MarketContentBlockTapped, while tapping the same block again clears the selection. Theme
 * resources are looked up on the page first, then on the application.
 */
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Interfaces.Services;
using OblaDor.Maui.Models;
using OblaDor.Maui.Services;
using OblaDor.Maui.ViewModels;
using DevExpress.Maui.Core;
using FFImageLoading;
using Microsoft.Maui.Controls.Xaml;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
	public MarketHomeTabPage()
	{
		InitializeComponent();
	}

	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);
        // Each card is 80% of the screen's width and height, truncated to whole units.
        uiListBlockContent.ItemSize = new Size((int)(BindingContext.ScreenWidth * .80),
            (int)(BindingContext.ScreenHeight * .80));

        uiListBlockContentU.ItemSize = new Size((int)(BindingContext.ScreenWidth * .80),
            (int)(BindingContext.ScreenHeight * .80));

        // Landscape fits six tiles per row and portrait four, all 90 high; at width 1000 and
        // height 500 each tile is (1000-90-30-32-90)/6 ≈ 126 wide.
        uiListBlockSpots.ItemSize = new Size(((Height< Width ? Width - 15 * 6 - 15 * 2 - 32 - 90 : Width - 15 * 4 - 16 - 32)) / (Height < Width ? 6 : 4), 90);
    }

    async void dxCollectionView_SelectionChanged(System.Object sender, DevExpress.Maui.CollectionView.CollectionViewSelectionChangedEventArgs e)
    {
        try
        {
            if (e == null) return;
            var ec = sender as DevExpress.Maui.CollectionView.DXCollectionView;
            if (ec is null) return;
            var first = e.CurrentSelection.FirstOrDefault();
            // When the tapped item is not a MarketContentBlockModel, the view model receives null.
            if (SelectedItem is null || first is not MarketContentBlockModel m || m.ContentBlockId != SelectedItem.ContentBlockId)
                await BindingContext.MarketContentBlockTapped(first as MarketContentBlockModel);
            else ec.SelectItem(null);
        }
        catch (Exception ex)
        {
            // The method is async void, so an exception left uncaught here would not reach any
            // caller.
            App.HandleError(new Exception("Tap error", ex));
        }
    }

    private void dxCarousel_ItemChanged(object sender, DevExpress.Maui.CollectionView.ItemChangedEventArgs e)
    {
        ((MarketHomeTabViewModel)BindingContext).UpdateTimeStamp("dxCarousel_ItemChanged");
    }

    private Label CreatePullToRefreshLabel()
    {
        var label = new Label
        {
            Text = "Pull to Refresh",
            FontSize = 12,
            FontFamily = "CentraSelvelix-Book",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        label.TextColor = FindResource("SecondaryForegroundLight") as Color;
        return label;
    }

    /// <summary>
    /// Returns null when neither the page nor the application defines the key.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Microsoft.Maui.Controls.Application.Current?.Resources != null && Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}

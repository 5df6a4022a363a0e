/*
 * Code-behind for a market tab page that links the carousel indicator to the carousel, reloads
 * banners and items on refresh, opens add, search, filter and watch-list routes through Shell, and
 * launches a link built from a clicked value.
 */
using OblaDor.Maui.Enums;
using OblaDor.Maui.Models;
using OblaDor.Maui.Services;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views.Controls;
using System.Runtime.CompilerServices;

namespace OblaDor.Maui.Views;



public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{
    /// <summary>
    /// True only while MarketListControl_RefreshRequested is running.
    /// </summary>
    bool _isRefreshed = false;
    public MarketHomeTabPage()
    {
        InitializeComponent();
        CarouselIndicatorView.ItemClicked += CarouselIndicatorView_ItemClicked;
    }

    private void CarouselIndicatorView_ItemClicked(object sender, Syncfusion.Maui.Toolkit.CarouselIndicator.CarouselIndicatorItemClickedEventArgs args)
    {
        // The click is marked handled here and the carousel moves itself, so clicking the third
        // indicator selects index 2.
        args.IsHandled = true;
        CarouselViewControl.SelectedIndex = args.Index;
    }

    private async void MarketListControl_RefreshRequested()
    {
        _isRefreshed = true;
     
        BusyOverlay.Show("Refreshing");
        await this.Dispatcher.DispatchAsync(async () =>
        {
            // Banners for the selected category load before the item list, and the overlay stays
            // up until both finish.
            await ViewModel.GetCarouselBannersAsync(this.ViewModel.SelectedMarketCategoryFilter);
            await ViewModel.MarketItemListViewModel.Load();
        });
        BusyOverlay.Hide();
        _isRefreshed = false;


    }

    async Task GotoAddItem()
    {
        await Shell.Current.GoToWithNavBar($"{NavigationParameterName.MarketAdd}");
    }

    async Task GotoSearchItem()
    {
        await Shell.Current.GoToWithNavBar($"{NavigationParameterName.MarketSearch}");
    }

    async Task GotoFilterItem()
    {
        await Shell.Current.GoToWithNavBar($"{NavigationParameterName.MarketFilter}");
    }

    async Task GotoWatchList()
    {
        await Shell.Current.GoToWithNavBar($"{NavigationParameterName.MarketWatchlist}");
    }

    void MarketListControl_ItemSelected(object sender, object param)
    {
        var item = (MarketItem)param;
    }

    void OnDatesHyperlinkClicked(object param)
    {
        // The parameter becomes one path segment of a fixed address that the system launcher then
        // opens.
        var url = $"https://news.example/2025/04/{param}-market-in-person-media-pick-up-items/";

        Uri uri = new Uri(url);
        Launcher.OpenAsync(uri);
    }
}

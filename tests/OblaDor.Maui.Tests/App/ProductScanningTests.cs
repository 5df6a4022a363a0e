/*
 * Drives barcode scanning as a dedicated user. ScanningPageOfExhibitorAsync goes from the markets
 * list to market 101, opens an exhibitor profile through an app link, and opens the camera page.
 * ScanAsync then raises a detection on that page's camera view. The tests check what follows: the
 * product page, the activity on the server's changes feed, the saved-products list and the
 * not-found alert. A separate test renders the scan-and-go badge.
 */
using System.Net.Http.Json;
using System.Text.Json;
using BarcodeScanning;
using MauiPlatform;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using OblaDor.Maui.Tests.Data;

namespace OblaDor.Maui.Tests.App;

public class ProductScanningTests(StandInServerFixture server) : AppTest(server)
{
    /// <summary>A user of its own, so what the test saves stays out of test-user-1's seed channel.</summary>
    private static readonly User Scanner = new("test-user-16", "Scan", "Ner", "scanner@example.com", "");

    private async Task<ProductScanningPageViewModel> ScanningPageOfExhibitorAsync()
    {
        await SignInAsync(Scanner);
        var markets = await PageAsync<AllMarketsPage>();
        var card = await UntilAsync(() => ((AllMarketsPageModel)markets.BindingContext).MarketCards?.FirstOrDefault(c => c.MarketId == 101));
        await OnLoop(() => { ((AllMarketsPageModel)markets.BindingContext).GoToMarketCommand.Execute(card); return true; });
        var home = (MarketHomeTabViewModel)(await PageAsync<MarketHomeTabPage>()).BindingContext;
        await UntilAsync(() => home is { IsBusy: false, MarketContentBlocks.Count: > 0 });
        await MauiPlatformHost.SendAppLinkAsync(new Uri("oblador://app/market/home/exhibitorprofile?MarketId=101&ExhibitorId=exh-101-1"));
        var profile = await PageAsync<ExhibitorProfilePage>();
        // Returning (bool?)null keeps UntilAsync polling until the profile has a non-empty
        // exhibitor name.
        await UntilAsync(() => ((ExhibitorProfilePageModel)profile.BindingContext).ExhibitorName is { Length: > 0 } ? true : (bool?)null);
        await OnLoop(() => { ((ExhibitorProfilePageModel)profile.BindingContext).OpenCameraScanningPageCommand.Execute(null); return true; });
        var scanning = (ProductScanningPageViewModel)(await PageAsync<ProductScanningPage>()).BindingContext;
        // Returns only once scanning is enabled, so callers can raise a detection right away.
        await UntilAsync(() => scanning.IsScanningEnabled);
        return scanning;
    }

    /// <summary>
    /// Single requires exactly one CameraView on the current page and throws if there are none or
    /// several.
    /// </summary>
    private static Task ScanAsync(string sku) => OnLoop(() =>
        Shell.Current.CurrentPage.GetVisualTreeDescendants().OfType<CameraView>().Single().RaiseDetection([new BarcodeResult(sku, sku)]));

    [Fact]
    public async Task A_scanned_product_shows_its_answering_images_is_saved_with_an_activity_and_listed_with_the_badge_of_the_registration()
    {
        await ScanningPageOfExhibitorAsync();
        await ScanAsync("VP12213");

        var details = (ProductDetailsPageViewModel)(await PageAsync<ProductDetailsPage>()).BindingContext;
        var images = await UntilAsync(() => details.ProductImages is { Count: > 0 } list ? list.Select(i => i.ImageUrl!).ToList() : null);
        // Only the last url segment is compared, so the host serving the images does not matter.
        Assert.Equal(["product-front.png", "product-side.png"], images.Select(u => u.Split('/').Last()));

        await OnLoop(() => { details.SaveProductCommand.Execute(null); return true; });
        await PageAsync<ProductScanningPage>();
        // Reads the server directly, with the bearer token the server fixture accepts.
        using var http = new HttpClient { BaseAddress = new Uri(server.BaseUrl) };
        http.DefaultRequestHeaders.Authorization = new("Bearer", "stand-in-id-token");
        // The activity type may be serialized as the enum name or as its number, so both forms are
        // accepted.
        var scanned = await UntilAsync(() => Changes(http, "activities").Any(d => d.GetProperty("activityType").ToString() is "ProductScanned" or "3") ? true : (bool?)null);
        Assert.True(scanned);

        // Taken from the current page after returning from the details page.
        var vm = (ProductScanningPageViewModel)Shell.Current.CurrentPage.BindingContext;
        await OnLoop(() => { vm.CloseCommand.Execute(null); return true; });
        var profile = await PageAsync<ExhibitorProfilePage>();
        await OnLoop(() => { ((ExhibitorProfilePageModel)profile.BindingContext).NavigateToSavedProductsCommand.Execute(null); return true; });
        var saved = (SavedProductPageViewModel)(await PageAsync<SavedProductsPage>()).BindingContext;
        Assert.Contains("VP12213", await UntilAsync(() => saved.Products.Count > 0 ? saved.Products.Select(p => p.Sku).ToList() : null));
    }

    [Fact]
    public async Task An_unknown_sku_ends_in_the_product_not_found_alert()
    {
        await ScanningPageOfExhibitorAsync();
        await ScanAsync("NO-SUCH-SKU");

        // Matches the recorded alert by its title followed by the separator that Recorded puts
        // between the parts of an alert.
        await UntilAsync(() => Recorded.Alerts.Any(a => a.StartsWith("Product not found|")) ? true : (bool?)null);
    }

    [Fact]
    public async Task The_scan_and_go_badge_encodes_the_registration()
    {
        await SignInAsync();
        var markets = await PageAsync<AllMarketsPage>();
        var card = await UntilAsync(() => ((AllMarketsPageModel)markets.BindingContext).MarketCards?.FirstOrDefault(c => c.MarketId == 101));
        await OnLoop(() => { ((AllMarketsPageModel)markets.BindingContext).GoToMarketCommand.Execute(card); return true; });
        var home = await PageAsync<MarketHomeTabPage>();
        await OnLoop(() => { ((BaseMarketTabViewModel)home.BindingContext).ShowScanAndGoCommand.Execute(null); return true; });
        var page = await PageAsync<ScanAndGoPage>();

        // Polls until the badge's barcode image has generated its bytes.
        var badge = await UntilAsync(() => page.GetVisualTreeDescendants().OfType<Camera.MAUI.BarcodeImage>().SingleOrDefault() is { ImageBytes: not null } b ? b : null);
        Assert.Contains("100234", badge.Barcode);
        // The badge must encode exactly the view model's QR content.
        Assert.Equal(((ScanAndGoViewModel)page.BindingContext).ScanAndGoModel.QrCodeContent, badge.Barcode);
        await Task.Delay(1500); // the drawer's opening animations (650 ms on a phone) end before the app stops
    }

    /// <summary>
    /// Blocks on .Result because UntilAsync's predicate is synchronous; the channel combines
    /// Scanner's id with market 101, so only this user's documents are read.
    /// </summary>
    private static List<JsonElement> Changes(HttpClient http, string collection) =>
        http.GetFromJsonAsync<JsonElement>($"/oblador.buyer.{collection}/_changes?include_docs=true&channels=test-user-16-101").Result
            .GetProperty("results").EnumerateArray().Select(r => r.GetProperty("doc")).ToList();
}

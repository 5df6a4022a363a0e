/*
 * Shows one product reached through navigation and lets the user save it when the route marks it
 * as scanned. The constructor reads the market, brand, exhibitor, SKU, scan flag and scan id from
 * the current route parameters, and resolves the channel id from the market service. On every
 * appearance, GetProductDetails loads Product: from the stored product scan when the flag is
 * false, or from the product service when it is true. It then rebuilds ProductImages and
 * HasMultipleImages. SaveProduct passes the current Product to the scan service and pops the page
 * on success.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;


namespace OblaDor.Maui.ViewModels;

public partial class ProductDetailsPageViewModel : BaseMarketPageModel, ITransientViewModel, IDisposable
{
    // Member variables
    private IProductScanService _productScanService;
    private IProductService _productService;
    private ILogger<ProductDetailsPageViewModel> _logger;
    // Partial properties
    [ObservableProperty] private ObservableCollection<ProductImage> productImages;
    [ObservableProperty] private Product product;
    [ObservableProperty] private bool hasMultipleImages;
    [ObservableProperty] private bool isSaveButtonVisible;
    // Variables
    private int marketId;
    private string exhibitorCoreBrandId;
    private int? channelId;
    public string sku;
    private bool isScannedProduct;
    private string exhibitorId;
    private string productScanId;


    public ProductDetailsPageViewModel(ILogger<ProductDetailsPageViewModel> logger,
        IDataSourceManager dataSourceManager,
                                        IAlertService alertService,
                                        IAppStateManager appStateManager,
                                        IAppNavigation appNavigation,
                                        ILiveService liveService,
                                        IMarketService marketService,
                                        IExceptionHandlerService exceptionHandlerService,
                                        ISyncService syncService,
                                        ICalrorenOblaDorProvider marketProvider,
                                        IProductScanService productScanService,
                                        IProductService productService)
    : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
    {
        _productScanService = productScanService;
        _productService = productService;
        _logger = logger;
        // Initialize member variables
        this.marketId = appStateManager.AppState.NavigationRoute.SelectedMarketId.Value;
        // The "as string ?? String.Empty" pattern turns a missing value or a non-string value into
        // an empty string instead of null.
        this.exhibitorCoreBrandId = appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorCoreBrandId"] as string ?? String.Empty;
        this.exhibitorId = appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorId"] as string ?? String.Empty;
        this.sku = appStateManager.AppState.NavigationRoute.RouteParameters["Sku"] as string ?? String.Empty;
        // ContainsKey guards the lookup, and "?? false" covers a stored null. A present value must
        // be a boxed bool, or the cast throws.
        this.isScannedProduct = appStateManager.AppState.NavigationRoute.RouteParameters.ContainsKey("IsScannedProduct") &&
                                (bool)(appStateManager.AppState.NavigationRoute.RouteParameters["IsScannedProduct"] ?? false);
        // The save command is only offered for scanned products.
        this.IsSaveButtonVisible = this.isScannedProduct;
        this.productScanId = appStateManager.AppState.NavigationRoute.RouteParameters["ProductScanId"] as string ?? string.Empty;
        var marketDataModel = this._marketService.GetMarketPageItem(marketId);
        // Only the first market page item is used. With no items, or no market or channel,
        // channelId stays null and the scanned path later ends in the "not found" alert.
        this.channelId = marketDataModel.FirstOrDefault()?.Market?.channel?.channelId;
        this.HasMultipleImages = false;
    }


    [RelayCommand]
    private void CloseProduct()
    {
        this.appNavigation.Pop();
    }

    /// <summary>
    /// The save runs synchronously between the IsBusy flips. A non-empty result string counts as
    /// success. An empty or null result and an exception show the same alert, but only the
    /// exception is logged.
    /// </summary>
    [RelayCommand]
    private void SaveProduct()
    {
        try
        {
            this.IsBusy = true;
            var result = this._productScanService.SaveProductScan(this.marketId, appStateManager.AppState.User.Id, this.exhibitorId, this.Product);
            if (!string.IsNullOrEmpty(result))
            {
                this.appNavigation.Pop();
            }
            else
            {
                this.alertService.ShowAlert("Product not saved", "Product could not be saved. Please try again.", "OK");
            }
        }
        catch (Exception ex)
        {
            this.alertService.ShowAlert("Product not saved", "Product could not be saved. Please try again.", "OK");
            this._logger.LogError(ex, "Failed to save product");
        }
        finally
        {
            this.IsBusy = false;
        }
    }


    /// <summary>
    /// firstAppearing is ignored, so the product and its images are reloaded each time the page
    /// appears.
    /// </summary>
    public override async Task OnAppearing(bool firstAppearing)
    {
        await GetProductDetails();
    }

    private async Task GetProductDetails()
    {
        try
        {
            if (!this.isScannedProduct)
            {
                // If no scan is found, Product is left unchanged rather than cleared, so a value
                // from an earlier load would survive.
                var productScan = this._productScanService.GetProductScan(this.productScanId);
                if (productScan != null)
                {
                    // Only description, name, sku and imageUrls are copied. Other Product fields
                    // keep their defaults.
                    this.Product = new Product
                    {
                        description = productScan.product?.description,
                        name = productScan.product?.name,
                        sku = productScan.product?.sku,
                        imageUrls = productScan.product?.imageUrls,
                    };
                }
            }
            else
            {
                if (this.channelId.HasValue)
                {
                    // CancellationToken.None means leaving the page does not stop this request.
                    var product = await this._productService.GetProduct(this.exhibitorCoreBrandId, this.sku, this.channelId.Value, CancellationToken.None);
                    this.Product = product;
                }
            }

            // Stops before touching ProductImages, so images from any earlier load stay in place.
            if (this.Product == null)
            {
                await this.alertService.ShowAlertAsync("Product not found", "The scanned product could not be found in the system.", "OK");
                this.HasMultipleImages = false;
                return;
            }

            // A fresh collection on each load keeps repeated appearances from appending duplicate
            // images.
            this.ProductImages = new ObservableCollection<ProductImage>();

            // Null or empty URLs are replaced by the bundled placeholder, so every entry still
            // yields an image. For example, ["a", "", "b"] gives three images with the placeholder
            // second, and HasMultipleImages becomes true.
            if (this.Product.imageUrls != null)
                foreach (var imageUrl in this.Product.imageUrls)
                    this.ProductImages.Add(new ProductImage
                    {
                        ImageUrl = string.IsNullOrEmpty(imageUrl) ? "hero_image.png" : imageUrl
                    });
            this.HasMultipleImages = this.ProductImages.Count > 1;
        }
        catch (Exception ex)
        {
            // Load failures are logged at information level and no alert is shown to the user.
            this._logger.LogInformation(ex, "Failed to get product details");
            this.HasMultipleImages = false;
        }
    }


}

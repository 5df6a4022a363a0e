/*
 * Shows a scanned product. The constructor reads the market id, exhibitor core brand id and sku
 * from the current route once, and takes the channel id from the market's page item. Each time the
 * page appears, these values drive a product lookup. The result fills the bound Product and its
 * image list, or an alert is shown when nothing is found. Commands save the loaded product for the
 * current user and market, or leave the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels
{
public partial class ProductScannedPageViewModel : BaseMarketPageModel, ITransientViewModel
{
  private readonly IProductScanService _productScanService;
  private readonly IProductService _productService;
  private readonly ILogger<ProductScannedPageViewModel> _logger;

  [ObservableProperty] private ObservableCollection<ProductImage> _productImages;
  [ObservableProperty] private Product _product;
  [ObservableProperty] private bool _hasMultipleImages;

  private int marketId;
  private string exhibitorCoreBrandId;
  private int? channelId;
  public string sku;

  public ProductScannedPageViewModel(ILogger<ProductScannedPageViewModel> logger, IDataSourceManager dataSourceManager, IAlertService alertService, IAppStateManager appStateManager, IAppNavigation appNavigation,
    ILiveService liveService, IMarketService marketService, IExceptionHandlerService exceptionHandlerService, ISyncService syncService, ICalrorenOblaDorProvider marketProvider,
    IProductScanService productScanService, IProductService productService)
    : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
  {
    _productScanService = productScanService;
    _productService = productService;
    _logger = logger;
    // Construction needs a selected market id on the route, because calling .Value on a null
    // nullable int throws.
    marketId = appStateManager.AppState.NavigationRoute.SelectedMarketId.Value;
    // Non-string or null parameter values become empty strings, which are passed as they are to
    // the lookup and save calls.
    exhibitorCoreBrandId = appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorCoreBrandId"] as string ?? string.Empty;
    sku = appStateManager.AppState.NavigationRoute.RouteParameters["Sku"] as string ?? string.Empty;
    var marketModel = _marketService.GetMarketPageItem(marketId);
    // This takes the channel from the first market page item; if there is none, the channel id
    // stays null.
    channelId = marketModel?.FirstOrDefault()?.Market?.channel?.channelId;
    HasMultipleImages = false;
  }

  [RelayCommand]
  private void CloseProduct()
  {
    appNavigation.Pop();
  }

  [RelayCommand]
  private void SaveProduct()
  {
    _productService.SaveProduct(Product, appStateManager.AppState.User.Id, exhibitorCoreBrandId, marketId);
  }

  /// <summary>
  /// Runs on every appearance and not only the first, so the product is fetched again when the user
  /// returns to the page.
  /// </summary>
  public override async Task OnAppearing(bool firstAppearing)
  {
    await GetProductDetails();
  }

  private async Task GetProductDetails()
  {
    try
    {
      // If the constructor found no channel id, .Value throws here, and the catch below logs it
      // without showing an alert.
      Product = await _productScanService.GetProduct(exhibitorCoreBrandId, sku, channelId.Value);
      if (Product is not null)
      {
        // A missing image URL falls back to the bundled hero_image.png, so a found product always
        // has one image entry.
        var imageUrl = string.IsNullOrEmpty(Product.ImageUrl)
            ? "hero_image.png"
            : Product.ImageUrl;

        ProductImages = new ObservableCollection<ProductImage>
        {
            new ProductImage { ImageUrl = imageUrl }
        };
        HasMultipleImages = ProductImages.Count > 1;
      }
      else
      {
        await alertService.ShowAlertAsync("Product not found", "The scanned product could not be found in the system.", "OK");
        HasMultipleImages = false;
      }
    }
    catch (Exception e)
    {
      // A failed lookup does not assign Product, so it keeps its previous value.
      _logger.LogInformation(e, "Failed to get product details");
      HasMultipleImages = false;
    }
  }
}
}

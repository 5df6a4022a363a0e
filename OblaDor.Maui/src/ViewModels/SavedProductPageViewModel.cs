/*
 * Shows the products saved for one exhibitor in the selected market, for the current user. The
 * market id, exhibitor ids and exhibitor name are read from the navigation route once, in the
 * constructor. On every appearance the page looks up the user's market plan item for that
 * exhibitor and rebuilds Products from the product scans linked to it. Choosing a product pushes
 * the details page with those ids, and the back command pops the page.
 */
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace OblaDor.Maui.ViewModels;

public partial class SavedProductPageViewModel : BaseMarketPageModel, ITransientViewModel
{
	private readonly IProductScanService _productScanService;

    private readonly IMarketPlanService _marketPlanService;

    private int marketId;

	private string exhibitorCoreBrandId;
	private string exhibitorId;

	/// <summary>
	/// Computed from Products, so nothing raises a change for it on its own; GetSavedProducts
	/// raises it by hand after rebuilding the list.
	/// </summary>
	public int ProductCount => Products?.Count ?? 0;

	[RelayCommand]
	private async Task NavigateBack()
	{
		IsBusy = true;

		try
		{
			appNavigation.Pop();
		}
		catch (Exception ex)
		{
			exceptionHandlerService.HandleThrownException(ex);
			Alert(ex);
		}
		finally
		{
			IsBusy = false;
		}
	}

	[RelayCommand]
	private async Task NavigateToProductDetails(ProductModel product)
	{
		IsBusy = true;

		try
		{
			// Passes on the ids this page got from its route, plus the chosen product's Sku and
			// scan id; IsScannedProduct is always false here.
			var parameters = new Dictionary<string, object>
			{
				{ "MarketId", marketId },
				{ "ExhibitorCoreBrandId", exhibitorCoreBrandId },
				{
					"Sku", product.Sku
				},
				{ "ExhibitorId", exhibitorId },
				{
					"IsScannedProduct", false
				},
				{ "ProductScanId", product.ProductScanId }
			};

			appNavigation.Push<ProductDetailsPageViewModel>(parameters);
		}
		catch (Exception ex)
		{
			exceptionHandlerService.HandleThrownException(ex);
			Alert(ex);
		}
		finally
		{
			IsBusy = false;
		}
	}

	[ObservableProperty]
	ObservableCollection<ProductModel> products = [];

	[ObservableProperty]
	string exhibitorName = string.Empty;

	public SavedProductPageViewModel(
		ILogger<SavedProductPageViewModel> logger, 
		IDataSourceManager dataSourceManager, 
		IAlertService alertService, 
		IAppStateManager appStateManager, 
		IAppNavigation appNavigation, 
		ILiveService liveService, 
		IMarketService marketService, 
		IExceptionHandlerService exceptionHandlerService, 
		ISyncService syncService, 
		IProductScanService productScanService, 
		IMarketPlanService marketPlanService) 
		: base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
	{
        _productScanService = productScanService;
        _marketPlanService = marketPlanService;

        // The route values are read only once, so they stay fixed for this instance even if the
        // navigation route changes later.
        marketId = appStateManager.AppState.NavigationRoute.SelectedMarketId.Value;
		// `as string` gives null for a null value or a value that is not a string, and that falls
		// back to an empty string.
		exhibitorCoreBrandId = (appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorCoreBrandId"] as string) ?? string.Empty;
		ExhibitorName = (appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorName"] as string) ?? string.Empty;
		exhibitorId = (appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorId"] as string) ?? string.Empty;
	}

	public override async Task OnAppearing(bool firstAppearing)
	{
		await base.OnAppearing(firstAppearing);

		// Runs on every appearance, not only the first, so the list is reloaded when the user
		// comes back from the details page.
		GetSavedProducts();
	}
    private void GetSavedProducts()
    {
        var activeUser = appStateManager.AppState.User.Id;
        var marketPlanItem = _marketPlanService.GetMarketPlanItemDataModel(activeUser, marketId, exhibitorId);
        // With no plan item, or a plan item with no MetaId, Products keeps its current contents;
        // ProductCount is still notified below.
        if (marketPlanItem is not null)
        {
            if (marketPlanItem.MarketPlanItem?.MetaId is not null)
            {
                var productScans = _productScanService.GetProductScans(marketPlanItem?.MarketPlanItem?.MetaId);

                // Clearing first stops a repeat appearance from adding the same scans twice.
                Products.Clear();
                foreach (var productScan in productScans!)
                {
                    // A missing product or field becomes an empty value, the first image URL
                    // becomes the primary image, and IsLast is false for every item.
                    Products.Add(new ProductModel
                    {
                        ProductScanId = productScan.MetaId ?? string.Empty,
                        Sku = productScan.product?.sku ?? string.Empty,
                        Name = productScan.product?.name ?? string.Empty,
                        Description = productScan.product?.description ?? string.Empty,
                        ImageUrls = productScan.product?.imageUrls?.ToList() ?? [],
                        PrimaryImageUrl = productScan.product?.imageUrls?.FirstOrDefault() ?? string.Empty,
                        IsLast = false
                    });
                }
            }
        }

        OnPropertyChanged(nameof(ProductCount));
    }
}

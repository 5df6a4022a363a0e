#if ANDROID
using Android.Content;
using Android.OS;
using Android.Provider;
#endif
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using BarcodeScanning;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices;

namespace OblaDor.Maui.ViewModels
{
    public partial class ProductScanningPageViewModel : BaseMarketPageModel, ITransientViewModel, IDisposable
    {
        private int marketId;
        private string exhibitorCoreBrandId;
        private string exhibitorId;

        [ObservableProperty]
        private bool isScanningEnabled;

        // Track if we're currently processing a scan to prevent duplicates
        private bool isProcessingScan = false;
        private DateTime lastScanTime = DateTime.MinValue;
        private const int SCAN_DEBOUNCE_MS = 1000; // 1 second debounce

        [ObservableProperty]
        private bool isSimulator;

        [ObservableProperty]
        private string exhibitorName;

        [ObservableProperty]
        private bool isScanningPaused;

        public ProductScanningPageViewModel(
            ILogger<ProductScanningPageViewModel> logger,
            IDataSourceManager dataSourceManager,
            IAlertService alertService,
            IAppStateManager appStateManager,
            IAppNavigation appNavigation,
            ILiveService liveService,
            IMarketService marketService,
            IExceptionHandlerService exceptionHandlerService,
            ISyncService syncService)
            : base(logger, dataSourceManager, alertService, appStateManager,
                  appNavigation, liveService, marketService, exceptionHandlerService,
                  syncService)
        {
            IsSimulator = DeviceInfo.DeviceType == DeviceType.Virtual;
            marketId = appStateManager.AppState.NavigationRoute.SelectedMarketId.Value;
            exhibitorCoreBrandId = appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorCoreBrandId"] as string ?? string.Empty;
            exhibitorName = appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorName"] as string ?? string.Empty;
            this.exhibitorId = appStateManager.AppState.NavigationRoute.RouteParameters["ExhibitorId"] as string ?? string.Empty;
        }

        private async Task CameraPermissions()
        {
            await Methods.AskForRequiredPermissionAsync();
        }

        [RelayCommand]
        private void FinishedDetection(HashSet<BarcodeResult> barcodeResults)
        {
            // Prevent processing if we're already handling a scan or if scanning is disabled
            if (isProcessingScan || !IsScanningEnabled)
            {
                return;
            }
            var timeSinceLastScan = (DateTime.Now - lastScanTime).TotalMilliseconds;
            if (timeSinceLastScan < SCAN_DEBOUNCE_MS)
            {
                Logger.LogDebug($"Ignoring duplicate scan (only {timeSinceLastScan}ms since last scan)");
                return;
            }
            if (barcodeResults != null && barcodeResults.Count > 0)
            {
                bool navigationSucceeded = false;

                try
                {
                    // Set flags to prevent multiple scans
                    isProcessingScan = true;
                    lastScanTime = DateTime.Now;
                    IsScanningEnabled = false; // Immediately disable scanning
                    // Pause the scanning process
                    IsScanningPaused = true;

                    Logger.LogDebug($"Detected {barcodeResults.Count} barcode(s) at {DateTime.Now:HH:mm:ss.fff}");

                    var firstResult = barcodeResults.First();
                    if (firstResult != null)
                    {
                        Logger.LogDebug("Processing barcode: " + firstResult.DisplayValue);
                        NavigateToScannedProduct(firstResult.DisplayValue);
                        navigationSucceeded = true; // Mark that navigation was initiated successfully
                    }
                    else
                    {
                        Logger.LogWarning("First barcode result was null");
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Error processing barcode detection");

                    // Show error to user on main thread
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await alertService.ShowAlertAsync("Scanning Error",
                            "An error occurred while processing the barcode. Please try again.",
                            "OK");
                    });
                }
                finally
                {
                    // Only resume scanning if navigation failed or there was an exception
                    if (!navigationSucceeded)
                    {
                        Logger.LogDebug("Navigation failed or error occurred - resetting scanning state");
                        isProcessingScan = false;
                        IsScanningEnabled = true;
                        IsScanningPaused = false;
                    }
                    else
                    {
                        Logger.LogDebug("Navigation succeeded - scanning state remains disabled");
                        // The flags will be reset in OnAppearing when user returns to the page
                    }
                }
            }
        }

        [RelayCommand]
        private void Close()
        {
            appNavigation.Pop();
        }

        [RelayCommand]
        private void NavigateToScannedProduct(string sku)
        {
            if (DeviceInfo.DeviceType == DeviceType.Virtual)
            {
                appNavigation.Push<ProductDetailsPageViewModel>(new Dictionary<string, object>
                {
                    {"MarketId", marketId },
                    {"ExhibitorCoreBrandId", exhibitorCoreBrandId },
                    {"Sku", "VP12213" },
                    {"ExhibitorName", ExhibitorName },
                    {"ExhibitorId", this.exhibitorId },
                    {"ProductScanId", string.Empty },
                    {"IsScannedProduct", true } // Pass as bool
                });
            }
            else
            {
                appNavigation.Push<ProductDetailsPageViewModel>(new Dictionary<string, object>
                {
                    {"MarketId", marketId },
                    {"ExhibitorCoreBrandId", exhibitorCoreBrandId },
                    {"Sku", sku },
                    {"ExhibitorName", ExhibitorName },
                    {"ExhibitorId", this.exhibitorId },
                    {"ProductScanId", string.Empty },
                    {"IsScannedProduct", true } // Pass as bool
                });
            }
        }

        public override async Task OnAppearing(bool firstAppearing)
        {
            await CameraPermissions();

            // Reset flags when page appears - this is crucial for fresh start
            isProcessingScan = false;
            lastScanTime = DateTime.MinValue;
            IsScanningEnabled = false; // Start with scanning disabled
            IsScanningPaused = true; // Start paused

            System.Console.WriteLine("ProductScanningPage appeared - waiting 1 second before enabling scanning");

            // Add 1 second delay to ensure camera is fully initialized
            await Task.Delay(SCAN_DEBOUNCE_MS);

            // Now enable scanning
            IsScanningEnabled = true;
            IsScanningPaused = false;
            System.Console.WriteLine("Scanning now enabled");
        }
    }
}

/*
 * Backs an exhibitor profile page. It reads navigation parameters, loads the exhibitor from the
 * brand service, and copies its details into bindable properties and three tab models for
 * overview, contact and specials. ApplyQueryAttributes has to run before OnAppearing, because the
 * market-plan refresh and the product-scanning visibility check both use the market, exhibitor and
 * core brand ids it stores. Commands navigate to other view models with parameter dictionaries
 * built from that state, open the device's email, browser or dialer, or change the user's market
 * plan and then call RefreshMarketPlanProperties so the bound flags, counts and product preview
 * reload from the services. Navigation and plan commands report failures through the exception
 * handler service, while the email, website and phone commands log the error and show an alert.
 */
using System.Collections.ObjectModel;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Exceptions;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Infrastructure.Logging;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

public partial class ExhibitorProfilePageModel(
    IAppNavigation appNavigation,
    IAppStateManager appStateManager,
    ILogger<ExhibitorProfilePageModel> logger,
    IDataSourceManager dataSourceManager,
    IAlertService alertService,
    IMarketPlanService marketPlanService,
    IExceptionHandlerService exceptionHandlerService,
    IMarketService marketService,
    ILiveService liveService,
    IBrandService brandService,
    ISyncService syncService,
    IProductScanService productScanService,
    IConfigurationService configurationService)
    : BaseMarketPageModel(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService), IQueryAttributable, ITransientViewModel
{
    #region Types

    /// <summary>
    /// Tab kinds. Each numeric value matches the tab's position in TabItems and the index SetTab
    /// writes to SelectedTabIndex, so Overview at 0 is the tab shown first.
    /// </summary>
    public enum ExhibitorTabType
    {
        Overview = 0,
        Contact = 1,
        Specials = 2
    }

    #endregion

    #region Fields

    /// <summary>
    /// Only these four services are copied to fields. The other constructor parameters, such as
    /// appNavigation and appStateManager, are used directly from the primary constructor.
    /// </summary>
    private readonly IMarketPlanService _marketPlanService = marketPlanService;
    private readonly IBrandService _brandService = brandService;
    private readonly IProductScanService _productScanService = productScanService;
    private readonly IConfigurationService _configurationService = configurationService;

    /// <summary>
    /// Comes from the "MarketId" query parameter and is passed to every market-plan call. On a new
    /// instance it stays 0 when that parameter is absent.
    /// </summary>
    private int marketId { get; set; }
    /// <summary>
    /// Set from the loaded exhibitor in ApplyQueryAttributes. GetConfigurations matches it against
    /// the configured scanning list, and the scanning and saved-products pages receive it as
    /// "ExhibitorCoreBrandId".
    /// </summary>
    private string exhibitorCoreBrandId;

    #endregion

    #region Observable Properties

    /// <summary>
    /// These profile fields are filled from the exhibitor in ApplyQueryAttributes. Text falls back
    /// to empty strings and lists to empty lists, so only IsNewToMarket and Location can still
    /// receive null from the source.
    /// </summary>
    [ObservableProperty] private string exhibitorName;
    [ObservableProperty] private bool? isNewToMarket;
    [ObservableProperty] private string location;
    [ObservableProperty] private string exhibitorLogoUrl;
    [ObservableProperty] private string exhibitorDescription;
    [ObservableProperty] private List<string> productCategories;
    [ObservableProperty] private List<string> styles;
    [ObservableProperty] private List<string> pricePoints;
    [ObservableProperty] private List<string> specialProductOfferings;
    [ObservableProperty] private List<string> exhibitorBuyingPreferences;
    /// <summary>
    /// Index of the visible tab, where 0 is Overview. SetTab replaces it from a command parameter.
    /// </summary>
    [ObservableProperty] private int selectedTabIndex = 0;
    [ObservableProperty] private ObservableCollection<ExhibitorTab> tabItems;
    [ObservableProperty] private string contactName;
    [ObservableProperty] private string contactEmail;
    [ObservableProperty] private string companyWebsite;
    [ObservableProperty] private string contactPhoneNumber;
    [ObservableProperty] private string mailingAddress;
    [ObservableProperty] private List<ShowSpecial> showSpecials;
    [ObservableProperty] private string heroImageUrl;

    /// <summary>
    /// Filled from the exhibitor brands summary in RefreshMarketPlanProperties. Both counts fall
    /// back to 0 when no summary comes back, which also makes HasBrands false.
    /// </summary>
    [ObservableProperty] private int brandCount;
    [ObservableProperty] private bool hasBrands;
    [ObservableProperty] private IObservableDisposableCollection<MarketPlanItemCard> marketPlansItem;
    [ObservableProperty] private int brandsOnMarketPlanCount;
    /// <summary>
    /// Chooses which of the paired True/False colors and captions below the notes button uses. It
    /// is true only when the plan item has a non-empty notes array.
    /// </summary>
    [ObservableProperty] private bool hasShowroomNotes;
    [ObservableProperty] private string brandName;

    /// <summary>
    /// Read from the application resources when the view model is constructed. Application.Current
    /// and the "OrangeBackgroundDark" key must exist by then, or construction fails.
    /// </summary>
    [ObservableProperty]
    private Color showroomNotesTrueBackgroundColor =
        (Color)Microsoft.Maui.Controls.Application.Current.Resources["OrangeBackgroundDark"];

    [ObservableProperty]
    private Color showroomNotesFalseBackgroundColor = Colors.White;

    [ObservableProperty]
    private Color showroomNotesTrueBorderColor =
        (Color)Microsoft.Maui.Controls.Application.Current.Resources["OrangeBackgroundDark"];

    [ObservableProperty]
    private Color showroomNotesFalseBorderColor = Colors.LightGray;

    /// <summary>
    /// Captions for the notes button, with and without saved notes.
    /// </summary>
    [ObservableProperty] private string showroomNotesTrueButtonText = "NOTES";
    [ObservableProperty] private string showroomNotesFalseButtonText = "ADD NOTE";

    [ObservableProperty]
    private Color showroomNotesTrueButtonTextColor =
        (Color)Microsoft.Maui.Controls.Application.Current.Resources["OrangeBackgroundLight"];

    [ObservableProperty]
    private Color showroomNotesFalseButtonTextColor = Colors.Black;

    /// <summary>
    /// True once the plan item reports the exhibitor as visited. MarkAsVisited returns early while
    /// it is true, so this page cannot clear the visited state.
    /// </summary>
    [ObservableProperty] private bool isVisited;

    /// <summary>
    /// Colors and captions for the visited button. They follow IsVisited in the same True/False
    /// pattern as the notes button.
    /// </summary>
    [ObservableProperty]
    private Color marketPlanItemTrueBackgroundColor =
        (Color)Microsoft.Maui.Controls.Application.Current.Resources["UnregisteredForegroundLight"];

    [ObservableProperty]
    private Color marketPlanItemFalseBackgroundColor = Colors.White;

    [ObservableProperty] private Color marketPlanItemTrueBorderColor = Colors.Black;
    [ObservableProperty] private Color marketPlanItemFalseBorderColor = Colors.LightGray;

    [ObservableProperty] private Color marketPlanItemTrueButtonTextColor = Colors.White;
    [ObservableProperty] private Color marketPlanItemFalseButtonTextColor = Colors.Black;

    [ObservableProperty] private string marketPlanItemFalseButtonText = "MARK VISITED";
    [ObservableProperty] private string marketPlanItemTrueButtonText = "VISITED";

    /// <summary>
    /// Required exhibitor id from navigation. ApplyQueryAttributes later overwrites the backing
    /// field with the exhibitor's MetaId.
    /// </summary>
    [ObservableProperty] string exhibitorId;
    /// <summary>
    /// Optional brand id from navigation. ToggleBrandPlan adds or removes this brand, and
    /// RefreshMarketPlanProperties looks for it in the plan item's brand ids.
    /// </summary>
    [ObservableProperty] string brandId;
    [ObservableProperty] string exhibitorBrandId;

    /// <summary>
    /// Preview of at most three scanned products, with the last one flagged IsLast. ProductCount
    /// holds the full number of scans.
    /// </summary>
    [ObservableProperty] private ObservableCollection<ProductModel> products;
    [ObservableProperty] private int productCount;



    /// <summary>Whether the current exhibitor's brand is on the market plan.</summary>
    [ObservableProperty]
    public bool isBrandOnMarketPlan;

    /// <summary>Whether this exhibitor is on the user's market plan.</summary>
    [ObservableProperty]
    public bool isExhibitorOnMarketPlan;

    /// <summary>
    /// Set only by GetConfigurations. Together with ProductCount it feeds
    /// IsSavedProductsSectionVisible, whose change notification the two partial change hooks raise
    /// by hand.
    /// </summary>
    [ObservableProperty] private bool isProductsScanningCapableVisible;

    /// <summary>
    /// Indicates whether the Saved Products section should be visible.
    /// </summary>
    public bool IsSavedProductsSectionVisible => IsProductsScanningCapableVisible && ProductCount > 0;

    /// <summary>
    /// Loaded in ApplyQueryAttributes. NavigateToExhibitorLocation reads its first showroom for the
    /// map request.
    /// </summary>
    private Exhibitor exhibitor;

    #endregion
    
    #region Commands

    /// <summary>
    /// Opens showroom notes for this market and exhibitor. The push call is not awaited, so IsBusy
    /// is cleared as soon as that call returns.
    /// </summary>
    [RelayCommand]
    private async Task OpenShowroomNotes()
    {
        try
        {
            IsBusy = true;
            appNavigation.Push<ShowroomNotesViewModel>(new Dictionary<string, object>
                { { "MarketId", marketId }, { "ExhibitorId", exhibitorId } });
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
    private async Task SetTab(string index)
    {
        // Convert.ToInt32 turns a null parameter into 0, which is Overview, and throws
        // FormatException on text that is not a number. Values outside 0 to 2 are stored as given.
        SelectedTabIndex = Convert.ToInt32(index);
    }

    [RelayCommand]
    private async Task NavigateBack()
    {
        try
        {
            IsBusy = true;
            // Pops the current page. Failures are reported and shown, and the finally block resets
            // IsBusy in every case.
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
    private async Task ShowroomLinesTapped()
    {
        // Returns before IsBusy is touched when the app state has no selected market, so the tap
        // does nothing.
        if (appStateManager.AppState.NavigationRoute.SelectedMarketId is null)
        {
            return;
        }

        try
        {
            IsBusy = true;
            // Uses the market selected in the app state, not the MarketId from this page's query.
            // This local variable hides the field of the same name.
            int marketId = appStateManager.AppState.NavigationRoute.SelectedMarketId.Value;
            var parameters = new Dictionary<string, object>
            {
                { "ExhibitorId", ExhibitorId },
                { "ExhibitorName", ExhibitorName },
                { "MarketId", marketId }
            };

            appNavigation.Push<ExploreLinesViewModel>(parameters);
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
    private void MarkAsVisited()
    {
        // Marking is one-way: an already visited exhibitor skips the service call and the haptic
        // click.
        if (IsVisited)
        {
            return;
        }

        try
        {
            IsBusy = true;
            HapticFeedback.Perform(HapticFeedbackType.Click);
            // Records the visit and then refreshes, so IsVisited and its colors come from the
            // stored plan item instead of being set here.
            _marketPlanService.SetExhibitorAsVisited(appStateManager.AppState.User.Id, marketId, exhibitorId);
            RefreshMarketPlanProperties();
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
    private async Task NavigateToExhibitorLocation()
    {
        try
        {
            IsBusy = true;

            // Takes the first page item for the market and the exhibitor's first showroom. The
            // market, the showroom and its floor map id go into the Maps parameters, with
            // ShowLocationDetails as the requested map action.
            var market = _marketService.GetMarketPageItem(marketId).FirstOrDefault()!.Market;
            var showroom = exhibitor.showrooms.FirstOrDefault();

            var parameters = new Dictionary<string, object>()
            {
                {"MarketId", marketId},
                { "ExhibitorId", exhibitorId },
                {"MapRequest", new MapRequest(market, showroom! ,MapRequestAction.ShowLocationDetails, true)},
                { "ExhibitorLocationId", showroom!.floorMapId },
                { "ShortChannelName", market.channel.channelShortName }
            };
            // Switches to the Maps tab and hands it the parameters, rather than pushing a page on
            // this stack.
            appNavigation.SwitchTabs(TabType.Maps, parameters);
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
    private void ToggleBrandPlan()
    {
        HapticFeedback.Perform(HapticFeedbackType.Click);
        // The current flag decides between add and remove. The helper then refreshes from the plan
        // service, so the flag flips only if the service call took effect.
        if (IsBrandOnMarketPlan)
        {
            RemoveBrandFromPlanAccepted(brandId);
        }
        else
        {
            AddBrandToPlanAccepted(brandId);
        }
    }

    [RelayCommand]
    private void ToggleExhibitorPlan()
    {
        HapticFeedback.Perform(HapticFeedbackType.Click);
        // Same pattern for the exhibitor itself, decided by IsExhibitorOnMarketPlan.
        if (IsExhibitorOnMarketPlan)
        {
            RemoveExhibitorFromPlanAccepted(exhibitorId);
        }
        else
        {
            AddExhibitorToPlanAccepted(exhibitorId);
        }
    }

    [RelayCommand]
    private void OpenCameraScanningPage()
    {
        try
        {
            IsBusy = true;
            // Opens product scanning with the market, core brand id, exhibitor id and name.
            // Failures go to the exception handler without an alert.
            appNavigation.Push<ProductScanningPageViewModel>(
                new Dictionary<string, object>
                {
                    { "MarketId", marketId },
                    { "ExhibitorCoreBrandId", exhibitorCoreBrandId },
                    { "ExhibitorId", exhibitorId },
                    { "ExhibitorName", ExhibitorName }
                }
            );
        }
        catch (Exception e)
        {
            exceptionHandlerService.HandleThrownException(e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Navigates to the Saved Products page for this market plan item.
    /// </summary>
    [RelayCommand]
    private void NavigateToSavedProducts()
    {
        try
        {
            IsBusy = true;
            // Sends the same four parameters as the scanning page, so both pages refer to the same
            // exhibitor and market.
            appNavigation.Push<SavedProductPageViewModel>(
                new Dictionary<string, object>
                {
                    { "MarketId", marketId },
                    { "ExhibitorCoreBrandId", exhibitorCoreBrandId },
                    { "ExhibitorId", exhibitorId },
                    { "ExhibitorName", ExhibitorName }
                }
            );
        }
        catch (Exception e)
        {
            exceptionHandlerService.HandleThrownException(e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task TapEmailAddress()
    {
        try
        {
            IsBusy = true;
            // Returning inside the try still runs the finally block, so IsBusy is reset when there
            // is no email address.
            if (string.IsNullOrEmpty(ContactEmail))
            {
                return;
            }

            var message = new EmailMessage
            {
                To = new List<string> { ContactEmail },
            };

            await Email.Default.ComposeAsync(message);
        }
        catch (FeatureNotSupportedException)
        {
            // When the platform has no email composer, opens a mailto URI with the same address
            // instead. The finally block still clears IsBusy after this return.
            var uri = new Uri("mailto:" + ContactEmail);
            await Launcher.Default.OpenAsync(uri);
            return;
        }
        catch (Exception e)
        {
            // Any other failure is logged, and the user is told the email client could not be
            // opened.
            Logger.LogException(e);
            await alertService.ShowAlertAsync("No Email Client", "Unable to open email client.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task TapWebsite()
    {
        // An empty website returns before IsBusy is set.
        if (string.IsNullOrEmpty(CompanyWebsite))
        {
            return;
        }

        var url = CompanyWebsite;

        try
        {
            IsBusy = true;
            if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
            {
                url = "https://" + url;
            }

            await appNavigation.OpenUriAsync(url);
        }
        catch (FeatureNotSupportedException)
        {
            // The fallback launcher receives the url with the prefix already added.
            await Launcher.Default.OpenAsync(url);
            return;
        }
        catch (Exception e)
        {
            Logger.LogException(e);
            await alertService.ShowAlertAsync("No Browser ", "Unable to open Browser.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task TapPhone()
    {
        try
        {
            IsBusy = true;
            // An empty number returns inside the try, and the finally block still clears IsBusy.
            if (string.IsNullOrEmpty(ContactPhoneNumber))
            {
                return;
            }

            // Failures from the dialer are logged, and an alert is shown.
            PhoneDialer.Default.Open(ContactPhoneNumber);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            await alertService.ShowAlertAsync("No Phone App Detected", "Unable to open phone app.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Reads the navigation parameters, loads the exhibitor and fills the page and its tabs. It
    /// must run before OnAppearing, because the refresh and the configuration check use the ids
    /// stored here.
    /// </summary>
    public virtual void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        ArgumentNullException.ThrowIfNull(query);
        if (query.TryGetValue("MarketId", out object? marketIdObj))
        {
            // The cast needs a boxed int. Any other type throws InvalidCastException.
            marketId = (int)marketIdObj;
        }

        if (query.TryGetValue("ExhibitorId", out object? exhibitorIdObj))
        {
            // A value that is not a string becomes an empty string. A missing key throws
            // NavigationException below.
            ExhibitorId = exhibitorIdObj as string ?? string.Empty;
        }
        else
        {
            throw new NavigationException("The required parameter 'ExhibitorId' was not provided.");
        }

        if (query.TryGetValue("BrandId", out object? brandIdObj))
        {
            BrandId = brandIdObj as string ?? string.Empty;
        }

        // If GetExhibitor returns null, InvalidDataException stops the load and none of the
        // properties below are set.
        exhibitor = _brandService.GetExhibitor(exhibitorId) ??
                    throw new InvalidDataException($"Exhibitor with core brand ID {exhibitorId} not found for market ID {marketId}.");

        // BrandName is set only when a brand id came in and the brand service's name map contains
        // it. Otherwise it keeps its previous value.
        if (BrandId != null && _brandService.BrandNames.TryGetValue(brandId, out string? brandName))
        {
            BrandName = brandName;
        }

        // Replaces the navigation id with the exhibitor's MetaId by writing the backing field, so
        // no change notification is raised. Every later plan call and navigation uses this value.
        exhibitorId = exhibitor.MetaId ?? string.Empty;
        ExhibitorName = exhibitor.name ?? string.Empty;
        IsNewToMarket = exhibitor.newToMarket;
        ExhibitorLogoUrl = exhibitor.logo ?? string.Empty;
        // Room id of the first showroom, or empty when there are no showrooms. A null first entry,
        // or one without a room id, gives null.
        Location = exhibitor.showrooms.Length > 0 ? exhibitor.showrooms[0]?.roomId : string.Empty;
        ExhibitorDescription = exhibitor.companyInformation?.completeDescription ?? string.Empty;
        ProductCategories = exhibitor.categories?.ToList() ?? [];
        Styles = exhibitor.styles?.ToList() ?? [];
        PricePoints = exhibitor.pricePoints?.ToList() ?? [];
        SpecialProductOfferings = exhibitor.specialProductServiceOfferings?.ToList() ?? [];
        ExhibitorBuyingPreferences = exhibitor.exhibitorBuyingPreferences?.ToList() ?? [];
        ContactName = exhibitor.contactInfo?.contactName ?? string.Empty;
        ContactEmail = exhibitor.contactInfo?.email ?? string.Empty;
        CompanyWebsite = exhibitor.companyInformation?.companyWebsiteUrl ?? string.Empty;
        ContactPhoneNumber = exhibitor.contactInfo?.telephone ?? string.Empty;
        exhibitorCoreBrandId = exhibitor.exhibitorCoreBrandId;
        var street1 = exhibitor.contactInfo?.streetAddress1 ?? string.Empty;
        var street2 = exhibitor.contactInfo?.streetAddress2;
        var city = exhibitor.contactInfo?.city ?? string.Empty;
        var stateProvince = exhibitor.contactInfo?.stateProvince ?? string.Empty;
        var postalCode = exhibitor.contactInfo?.postalCode ?? string.Empty;
        // Joins the address lines with newlines and includes street2 only when it is present. With
        // no contact info at all, the result is "\n,  ": a newline, a comma and two spaces.
        MailingAddress = street1 + (string.IsNullOrEmpty(street2) ? "" : "\n" + street2) + "\n" + city + ", " + stateProvince + " " + postalCode;

        ShowSpecials = exhibitor.showSpecials?.ToList() ?? [];
        HeroImageUrl = exhibitor.heroImageUrl ?? string.Empty;
        // Builds the three tabs in enum order, so each tab's position equals its ExhibitorTabType
        // value. Each tab copies the values current at this point, so reassigning the page
        // properties later does not update the tabs.
        TabItems =
        [
            new ExhibitorTab
            {
                ExhibitorTabType = ExhibitorTabType.Overview,
                ExhibitorDescription = ExhibitorDescription,
                ProductCategories = ProductCategories,
                Styles = Styles,
                PricePoints = PricePoints,
                SpecialProductOfferings = SpecialProductOfferings,
                ExhibitorBuyingPreferences = ExhibitorBuyingPreferences
            },
            new ExhibitorTab
            {
                ExhibitorTabType = ExhibitorTabType.Contact,
                ContactName = ContactName,
                ContactEmail = ContactEmail,
                CompanyWebsite = CompanyWebsite,
                ContactPhoneNumber = ContactPhoneNumber,
                MailingAddress = MailingAddress
            },
            new ExhibitorTab
            {
                ExhibitorTabType = ExhibitorTabType.Specials,
                ShowSpecials = ShowSpecials
            }
        ];
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        // Runs the base appearing logic first. Then the market-plan state reloads on every
        // appearance, and scanning visibility is evaluated.
        await base.OnAppearing(firstAppearing);
        RefreshMarketPlanProperties();
        GetConfigurations();
    }

    #endregion

    #region Methods

    partial void OnProductCountChanged(int value)
    {
        // IsSavedProductsSectionVisible is a computed property, so a change to either input has to
        // be announced by hand. These generated hooks do that.
        OnPropertyChanged(nameof(IsSavedProductsSectionVisible));
    }

    partial void OnIsProductsScanningCapableVisibleChanged(bool value)
    {
        OnPropertyChanged(nameof(IsSavedProductsSectionVisible));
    }

    /// <summary>
    /// Scanning is shown only when the user id is in the enabled profile list and the exhibitor's
    /// core brand id is in the enabled exhibitor list.
    /// </summary>
    private void GetConfigurations()
    {
        // Fetch configuration items using the configuration service
        var configurationItems = _configurationService.GetConfigurationItems().ToList();

        // Fetch user ID from application state
        var userId = appStateManager.AppState?.User?.Id;
        // Without a signed-in user id, scanning is hidden and the lists are not read.
        if (string.IsNullOrEmpty(userId))
        {
            IsProductsScanningCapableVisible = false;
            return;
        }

        // Extract and parse enabled profile IDs
        var enabledProfileIds = configurationItems
            .Where(c => c?.ConfigurationItem?.MetaId == "product_sku_scanning::enabled_profile_ids")
            .SelectMany(c => c.ConfigurationItem?.value?.Split(',') ?? Array.Empty<string>())
            .Select(id => id.Trim())
            .Where(id => !string.IsNullOrEmpty(id))
            .ToList();

        // Extract and parse enabled exhibitor core brand IDs
        var enabledExhibitorCoreBrandIds = configurationItems
            .Where(c => c?.ConfigurationItem?.MetaId == "product_sku_scanning::enabled_exhibitor_core_brand_ids")
            .SelectMany(c => c.ConfigurationItem?.value?.Split(',') ?? Array.Empty<string>())
            .Select(id => id.Trim())
            .Where(id => !string.IsNullOrEmpty(id))
            .ToList();

        // Determine if the current user or exhibitor is enabled
        var isUserEnabled = enabledProfileIds.Contains(userId);
        // Each value is split on commas, trimmed, and stripped of empty entries, and SelectMany
        // merges items that share a key. For example, "a, b,,c" gives a, b and c. An empty core
        // brand id never counts as enabled.
        var isExhibitorEnabled = !string.IsNullOrEmpty(exhibitorCoreBrandId) && enabledExhibitorCoreBrandIds.Contains(exhibitorCoreBrandId);

        // Update IsProductsScanningCapableVisible based on evaluation
        IsProductsScanningCapableVisible = isUserEnabled && isExhibitorEnabled;
    }

    /// <summary>
    /// Reloads the brand counts and plan state for this exhibitor from the services. It is called
    /// on appearing and after every plan change.
    /// </summary>
    private void RefreshMarketPlanProperties()
    {
        try
        {
            IsBusy = true;
            var exhibitorBrandsSummaryModel =
                _brandService.GetExhibitorBrandsSummary(appStateManager.AppState.User.Id, marketId, exhibitorId);

            BrandsOnMarketPlanCount = exhibitorBrandsSummaryModel?.BrandsOnMarketPlanCount ?? 0;
            BrandCount = exhibitorBrandsSummaryModel?.BrandCount ?? 0;
            HasBrands = BrandCount > 0;

            var marketPlanItemDataModel = _marketPlanService
                .GetMarketPlanItemDataModel(appStateManager.AppState.User.Id, marketId, exhibitorId);

            // A plan item for this exhibitor means the exhibitor is on the plan. Notes, visit
            // state, brand membership and scans all come from that item.
            if (marketPlanItemDataModel is not null)
            {
                // When notes or the plan item is null, the lifted comparison with null gives
                // false.
                HasShowroomNotes = marketPlanItemDataModel.MarketPlanItem?.notes?.Length > 0;
                IsVisited = marketPlanItemDataModel.Visited;

                // Determine if the current brand is on the market plan
                IsBrandOnMarketPlan = marketPlanItemDataModel.MarketPlanItem.brand_ids.Length > 0 ? marketPlanItemDataModel.MarketPlanItem.brand_ids.Contains(brandId): false;

                // This exhibitor is on the plan if there is a market plan item for it
                IsExhibitorOnMarketPlan = true;

                // Example: five scans give ProductCount 5 and a preview of the first three, with
                // the third marked IsLast. No scans give an empty preview with nothing flagged.
                var scans = _productScanService.GetProductScans(marketPlanItemDataModel.MarketPlanItem.MetaId);
                ProductCount = scans.Count();
                var topProducts = scans.Select(x => new ProductModel
                {
                    Sku = x.product?.sku ?? string.Empty,
                    Name = x.product?.name ?? string.Empty,
                    ImageUrls = x.product?.imageUrls?.ToList() ?? [],
                    PrimaryImageUrl = x.product?.imageUrls?.FirstOrDefault() ?? string.Empty,
                    Description = x.product?.description ?? string.Empty,
                }).Take(3).ToList();
                if (topProducts.Any())
                {
                    topProducts.Last().IsLast = true;
                }
                Products = new ObservableCollection<ProductModel>(topProducts);
            }
            else
            {
                // Without a plan item, the plan flags, product count and preview are reset, so
                // values from an earlier state do not remain.
                IsBrandOnMarketPlan = false;
                IsExhibitorOnMarketPlan = false;
                HasShowroomNotes = false;
                IsVisited = false;
                ProductCount = 0;
                Products = new ObservableCollection<ProductModel>();
            }
        }
        catch (Exception e)
        {
            // Writes the exception to the console and rethrows it, so the calling helper's
            // handler, or the caller of OnAppearing, receives it.
            Console.WriteLine(e);
            throw;
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    /// <summary>
    /// Adds the brand, refreshes, and then logs the addition. The log entry is written only if both
    /// calls succeed.
    /// </summary>
    private void AddBrandToPlanAccepted(string id)
    {
        try
        {
            IsBusy = true;
            _marketPlanService.AddBrandToMarketPlan(appStateManager.AppState.User.Id, marketId, id);
            RefreshMarketPlanProperties();

            Logger.LogBrandAddedToPlan(appStateManager.AppState.User.Id, marketId, exhibitorId, id);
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

    /// <summary>
    /// Removes the brand and then refreshes. No log entry is written for removals.
    /// </summary>
    private void RemoveBrandFromPlanAccepted(string id)
    {
        try
        {
            IsBusy = true;
            _marketPlanService.RemoveBrandFromMarketPlan(appStateManager.AppState.User.Id, marketId, id);
            RefreshMarketPlanProperties();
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

    /// <summary>
    /// Adds the exhibitor, refreshes, and then logs through the same brand-added logger with the
    /// exhibitor id as the added id.
    /// </summary>
    private void AddExhibitorToPlanAccepted(string id)
    {
        try
        {
            IsBusy = true;
            _marketPlanService.AddExhibitorToMarketPlan(appStateManager.AppState.User.Id, marketId, id);
            RefreshMarketPlanProperties();

            Logger.LogBrandAddedToPlan(appStateManager.AppState.User.Id, marketId, exhibitorId, id);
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

    /// <summary>
    /// Removes the exhibitor and then refreshes. The refresh finds no plan item, which resets all
    /// plan flags unless the service keeps the item.
    /// </summary>
    private void RemoveExhibitorFromPlanAccepted(string id)
    {
        try
        {
            IsBusy = true;
            _marketPlanService.RemoveExhibitorFromMarketPlan(appStateManager.AppState.User.Id, marketId, id);
            RefreshMarketPlanProperties();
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

    #endregion
}

/*
 * Drives the market map tab. Each time the tab appears it reads the route parameters and builds a
 * pipe-joined signature from the market, exhibitor, channel and showroom request, then skips work
 * when that signature repeats. A location-details request, or a channel change reported by the
 * base class, runs SetUpMap. SetUpMap configures the map service once and reconfigures it per
 * channel, sometimes after a one-time simulated-location prompt, then publishes a
 * MapControlProperties object to subscribers. It then preselects the requested exhibitor's
 * placemark and replays any directions request deferred while MapControl was null. The boolean and
 * string fields carry state between these calls, so the order in which they are set matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OblaDor.Maui.Controls;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Common;

namespace OblaDor.Maui.ViewModels
{
    public partial class MarketMapsTabViewModel : BaseMarketTabViewModel
    {
        #region Delegates

        /// <summary>
        /// Raised by SetUpMap with the current channel name each time the map service is configured
        /// or reconfigured.
        /// </summary>
        public delegate void AndroidMapRequestHandler(string shortChannelName);

        /// <summary>
        /// Raised by SetUpMap with the location, floor and showroom values the map view should
        /// apply.
        /// </summary>
        public delegate void MapControlPropertiesCreatedHandler(MapControlProperties mapControlProperties);

        #endregion

        #region Variables

        /// <summary>
        /// Request copied from the route in OnAppearing once the skip check passes; SetUpMap copies
        /// it into the properties it publishes.
        /// </summary>
        private MapRequest _mapRequest;
        private readonly Application.Interfaces.Services.IBrandService _brandService;
        private readonly IAppSettings _appSettings;
        private readonly IMapService _mapService;
        /// <summary>
        /// Read from the route with a direct (int) cast, so a MarketId value of any other boxed
        /// type throws and ends in OnAppearing's catch.
        /// </summary>
        private int _marketId;
        private string _exhibitorId; // Track exhibitor to preselect on Android after MapControl is ready
        /// <summary>
        /// Channel the view model currently targets; SetUpMap compares it with
        /// _configuredShortChannelName to choose between configure, reconfigure or neither.
        /// </summary>
        public string _shortChannelName;
        /// <summary>
        /// Set only by the initial ConfigureMaps branch of SetUpMap; later channel changes go
        /// through ReconfigureMaps instead.
        /// </summary>
        private bool _isMapConfigured; // One-time map configure guard
        private string _configuredShortChannelName; // The channel that is currently configured

        // Track last query to avoid redundant actions when re-appearing
        private string _lastQuerySignature; // "marketId|exhibitorId|shortChannel|action|roomId|floorMapId|buildingId|floor"
        private bool _refreshInProgress;    // Prevent concurrent map refreshes

        // Simulated location prompt
        private bool _hasPromptedSimulatedLocation;

        // Directions handling: prevent duplicate directions and track session
        private string _lastProcessedExhibitorSession; // Track exhibitor+navigation combo to avoid duplicates
        /// <summary>
        /// Set in the placemark details callback when MapControl is null or directions are running;
        /// SetUpMap clears it when it replays the request.
        /// </summary>
        private bool _hasPendingDirectionsRequest; // Directions request deferred until MapControl is ready
        /// <summary>
        /// Stays true for about 600 ms after each OnRequestDirections call and is cleared by a
        /// delayed continuation.
        /// </summary>
        private bool _directionsInProgress; // Prevent re-entrancy while directions are being invoked

        #endregion

        #region Properties

        /// <summary>
        /// Assigned from outside; while it is null, placemark selection falls back to the command
        /// and directions requests are deferred.
        /// </summary>
        public MapControl MapControl { get; set; }
        public MapExhibitorPopupModel MapExhibitorPopupModel { get; set; } = new MapExhibitorPopupModel();
        /// <summary>
        /// Takes the user's answer from EnsureSimulatedLocationChoiceAsync and is passed to
        /// ConfigureMaps or ReconfigureMaps; it stays false if the prompt never runs or fails.
        /// </summary>
        public bool UseSimulatedLocation { get; set; }

        /// <summary>
        /// Both delegates are null-checked before they are invoked, so SetUpMap still runs when
        /// nothing has subscribed.
        /// </summary>
        public MapControlPropertiesCreatedHandler MapControlPropertiesCreated { get; set; }
        public AndroidMapRequestHandler AndroidMapRequestCreated { get; set; }

        #endregion

        public MarketMapsTabViewModel(
            ILogger<MarketMapsTabViewModel> logger,
            IDataSourceManager dataSourceManager,
            IAlertService alertService,
            IAppStateManager appStateManager,
            IAppNavigation appNavigation,
            ILiveService liveService,
            IMarketService marketService,
            IExceptionHandlerService exceptionHandlerService,
            IAppSettings appSettings,
            IMapService mapService,
            IPopupService popupService,
            IBrandService brandService,
            ISyncService syncService)
            : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
        {
            // Services to inject.
            _appSettings = appSettings;
            _mapService = mapService;
            _brandService = brandService;

            // Starts busy; OnAppearing clears it on both the skip path and the setup path once it
            // has decided whether setup is needed.
            this.IsBusy = true;
        }

        #region Page Appearing

        public override async Task OnAppearing(bool firstAppearing)
        {
            // Base appearing logic runs before the route is read and outside the try, so its
            // exceptions are not caught here.
            await base.OnAppearing(firstAppearing);
            try
            {
                // Parse navigation params FIRST so we can detect action/exhibitor before any prompts
                var args = this.appStateManager.AppState.NavigationRoute.RouteParameters;
                // MarketId and ExhibitorId stay in fields when the route lacks them, so a later
                // appearance without them reuses the previous values.
                if (args.TryGetValue("MarketId", out var mkt)) _marketId = (int)mkt;
                if (args.TryGetValue("ExhibitorId", out var exId)) _exhibitorId = exId as string ?? string.Empty;

                // Unlike the fields above, the request and channel reset to null and empty on
                // every appearance, so a route without them clears the previous request.
                MapRequest mapRequest = null;
                if (args.TryGetValue("MapRequest", out var mr)) mapRequest = mr as MapRequest;
                var shortChannel = string.Empty;
                if (args.TryGetValue("ShortChannelName", out var sc)) shortChannel = sc as string ?? string.Empty;

                // Example: market 12, exhibitor "e1", channel "abc" and no request give
                // "12|e1|abc|||||", where the five request parts are empty.
                var signature = string.Join("|", new[]
                {
                    _marketId.ToString(),
                    _exhibitorId ?? string.Empty,
                    shortChannel,
                    mapRequest?.Action.ToString() ?? string.Empty,
                    mapRequest?.Showroom?.roomId ?? string.Empty,
                    mapRequest?.Showroom?.floorMapId ?? string.Empty,
                    mapRequest?.Showroom?.buildingId ?? string.Empty,
                    mapRequest?.Showroom?.floor ?? string.Empty
                });

                var isShowLocationDetailsAction = mapRequest?.Action == MapRequestAction.ShowLocationDetails;
                var isSameSignature = signature == _lastQuerySignature;

                Logger.LogInformation("[MarketMapsTabVM] OnAppearing: marketId={MarketId} exhibitorId={ExhibitorId} action={Action} shortChannel={ShortChannel} signatureSame={Same} configured={Configured} lastProcessed={LastProcessed}",
                    _marketId, _exhibitorId, mapRequest?.Action, shortChannel, isSameSignature, _isMapConfigured, _lastProcessedExhibitorSession);

                // If nothing relevant changed and we've already processed this exhibitor session, skip
                if (isSameSignature)
                {
                    // A repeated signature skips setup in every case but one: a location-details
                    // request whose exhibitor has not yet been selected on a configured map, which
                    // lets that selection run again.
                    if (!isShowLocationDetailsAction || (_isMapConfigured && _lastProcessedExhibitorSession == _exhibitorId))
                    {
                        Logger.LogInformation("[MarketMapsTabVM] OnAppearing: Skipping setup. Reason: {Reason}",
                            isShowLocationDetailsAction ? "Same exhibitor already processed and map configured" : "Same signature, not ShowLocationDetails");
                        this.IsBusy = false;
                        return;
                    }
                }

                // Defer prompting until the map needs configuration (simulate or directions)
                _lastQuerySignature = signature; // Track we've seen this combo
                _mapRequest = mapRequest;
                _shortChannelName = shortChannel;
                // Settings are looked up for the new channel even when no setup follows.
                var meridianSettings = _appSettings.GetMeridianSettings(_shortChannelName);

                // Only location-details requests start setup from here; other appearances rely on
                // OnShortChannelNameChanged to configure the map.
                if (isShowLocationDetailsAction)
                {
                    // Setup is needed if the map was never configured, the channel changed, or
                    // this exhibitor has not been selected yet.
                    var needSetup = !_isMapConfigured || _configuredShortChannelName != _shortChannelName || _lastProcessedExhibitorSession != _exhibitorId;
                    Logger.LogInformation("[MarketMapsTabVM] OnAppearing: isShowLocationDetailsAction, needSetup={NeedSetup}, configured={Configured}, configuredShort={ConfiguredShort}, lastProcessed={LastProcessed}",
                        needSetup, _isMapConfigured, _configuredShortChannelName, _lastProcessedExhibitorSession);
                    if (needSetup)
                    {
                        // Set before calling SetUpMap, so SetUpMap's own refresh check finds it
                        // already true.
                        _refreshInProgress = true;
                        await SetUpMap(meridianSettings);
                    }
                }

                this.IsBusy = false;
            }
            catch (Exception ex)
            {
                // Errors are shown as an alert, and IsBusy is left as it was.
                this.Alert(ex);
            }
        }

        #endregion

        #region Short Channel Name Callback

        /// <summary>
        /// Runs when the base class reports a new channel, and starts setup only when the map is
        /// unconfigured or bound to another channel.
        /// </summary>
        protected override void OnShortChannelNameChanged(string shortChannelName)
        {
            _shortChannelName = shortChannelName;
            if (!_isMapConfigured || _configuredShortChannelName != _shortChannelName)
            {
                var meridianSettings = _appSettings.GetMeridianSettings(shortChannelName);
                // SetUpMap catches and alerts its own errors; the simulated-location prompt it may
                // await is not waited for here.
                _ = SetUpMap(meridianSettings);
            }

            // The base handler runs once SetUpMap has started, not once it finishes, because the
            // task is discarded.
            base.OnShortChannelNameChanged(shortChannelName);
        }

        #endregion

        #region Configure Maps

        /// <summary>
        /// Prompts the user (once) to decide whether to simulate location before map configuration occurs.
        /// This is invoked from the map configuration path so the prompt appears at the correct time.
        /// </summary>
        private async Task EnsureSimulatedLocationChoiceAsync()
        {
            if (_hasPromptedSimulatedLocation)
                return;
            try
            {
                // The flag is set before the dialog opens, so a second caller arriving while it is
                // open returns at once, and a failed prompt is never retried.
                _hasPromptedSimulatedLocation = true;
                var choice = await this.alertService.ShowConfirmationAsync(
                    "Simulated Location",
                    "Would you like to simulate your location for indoor positioning?\n(You can change this by restarting the session.)",
                    "Yes", "No");
                UseSimulatedLocation = choice;
            }
            catch (Exception ex)
            {
                // UseSimulatedLocation keeps whatever value it had before the prompt.
                Logger.LogWarning(ex, "Failed to prompt for simulated location; using default = {Default}", UseSimulatedLocation);
            }
        }

        /// <summary>
        /// Configures the map service for the current channel, publishes MapControlProperties,
        /// selects the requested exhibitor and replays deferred directions; errors are alerted
        /// rather than rethrown, which lets OnShortChannelNameChanged discard the returned task.
        /// </summary>
        private async Task SetUpMap(MeridianSettings meridianSettings)
        {
            try
            {
                Logger.LogInformation("[MarketMapsTabVM] SetUpMap: Begin. Configured={Configured}, ConfiguredShort={ConfiguredShort}, ShortChannel={ShortChannel}",
                    _isMapConfigured, _configuredShortChannelName, _shortChannelName);
                // The prompt is awaited first, so UseSimulatedLocation is settled before
                // ConfigureMaps or ReconfigureMaps receives it.
                if (_appSettings.IsSimulatedLocationEnabled())
                    await EnsureSimulatedLocationChoiceAsync();

                // Three cases: a map configured for another channel is reconfigured, a map never
                // configured is configured, and a map configured for this channel goes straight to
                // publishing properties.
                if (_isMapConfigured && _configuredShortChannelName != _shortChannelName)
                {
                    // An empty channel on an already configured map leaves the old configuration
                    // and _configuredShortChannelName unchanged, so the next non-empty channel
                    // still reconfigures.
                    if (!string.IsNullOrEmpty(_shortChannelName))
                    {
                        Logger.LogInformation("[MarketMapsTabVM] SetUpMap: Reconfigure maps for new shortChannel={ShortChannel}", _shortChannelName);
                        _mapService.ReconfigureMaps(meridianSettings.MeridianEditorToken, this.UseSimulatedLocation);
                        _configuredShortChannelName = _shortChannelName;
                        this.AndroidMapRequestCreated?.Invoke(_shortChannelName);
                    }
                }
                else if (!_isMapConfigured)
                {
                    Logger.LogInformation("[MarketMapsTabVM] SetUpMap: Initial configure maps shortChannel={ShortChannel}", _shortChannelName);
                    // The initial configure runs even for an empty channel name and records empty
                    // as the configured channel.
                    _mapService.ConfigureMaps(meridianSettings.MeridianEditorToken, this.UseSimulatedLocation);
                    _isMapConfigured = true;
                    _configuredShortChannelName = _shortChannelName;
                    this.AndroidMapRequestCreated?.Invoke(_shortChannelName);
                }

                // Allow future explicit refreshes (pull to refresh or navigation) but
                // current navigation already partially guarded in OnAppearing.
                if (!_refreshInProgress)
                {
                    _refreshInProgress = true;
                    // Defer actual reset until we consider appearing done
                }

                // Defaults come from the channel settings; the showroom branch below overrides the
                // floor and adds the room and floor-map ids.
                var mapControlProperties = new MapControlProperties
                {
                    MeridianLocationId = meridianSettings.MeridianLocationID,
                    MeridianFloorId = meridianSettings.DefaultMeridianFloorID,
                    MapRequest = _mapRequest
                };

                PlacemarkClickEventArgs selectionArgs = null;

                if (mapControlProperties.MapRequest != null && mapControlProperties.MapRequest.Showroom != null)
                {
                    mapControlProperties.MeridianShowRoom = mapControlProperties.MapRequest.Showroom.roomId;
                    mapControlProperties.MeridianFloorMapId = mapControlProperties.MapRequest.Showroom.floorMapId;

                    // Route values may carry %20 for spaces, so "Building%20A" becomes "Building
                    // A" before the case-insensitive building-name match.
                    var buildingName = mapControlProperties.MapRequest.Showroom.buildingId?.Replace("%20", " ");
                    var floorNo = mapControlProperties.MapRequest.Showroom.floor?.Replace("%20", " ");

                    // Only the first market page item for the id is consulted; a null anywhere
                    // along market, floor plan, buildings or floors leaves building or floor null.
                    var market = this._marketService.GetMarketPageItem(_marketId).FirstOrDefault();
                    var building = market?.Market?.floorPlan?.buildings?.FirstOrDefault(x => string.Equals(x.name, buildingName, StringComparison.OrdinalIgnoreCase));
                    // Floor numbers are lower-cased on the route side only and compared ordinally:
                    // route "2A" matches stored "2a" but not stored "2A".
                    var floor = building?.floors?.FirstOrDefault(f => string.Equals(f.number, floorNo?.ToLower(), StringComparison.Ordinal));

                    // Falls back to the channel's default floor when no floor matched or the
                    // matched floor's meridianLocationId is empty.
                    mapControlProperties.MeridianFloorId = !string.IsNullOrEmpty(floor?.meridianLocationId)
                        ? floor.meridianLocationId
                        : meridianSettings.DefaultMeridianFloorID;
                    
                    if (mapControlProperties.MapRequest.Action == MapRequestAction.ShowLocationDetails)
                    {
                        // Resolve exhibitor to prefill popup name (icons will be applied by MapControl)
                        Core.Models.Exhibitor exhibitor = null;
                        if (!string.IsNullOrEmpty(_exhibitorId))
                        {
                            exhibitor = _brandService.GetExhibitor(_exhibitorId);
                        }

                        // Select placemark after properties are set on all platforms
                        if (exhibitor != null && _lastProcessedExhibitorSession != _exhibitorId)
                        {
                            // Selection args are built only for a known exhibitor not yet
                            // processed, so running setup again for the same exhibitor does not
                            // reopen its details.
                            selectionArgs = new PlacemarkClickEventArgs()
                            {
                                Uid = _exhibitorId,
                                Location = mapControlProperties.MapRequest.Showroom.floorMapId,
                                Title = exhibitor.name
                            };
                            Logger.LogInformation("[MarketMapsTabVM] SetUpMap: Built selectionArgs exhibitorId={ExhibitorId} floorMapId={FloorMapId}", _exhibitorId, mapControlProperties.MapRequest.Showroom.floorMapId);
                        }
                    }
                }
                Logger.LogInformation("[MarketMapsTabVM] SetUpMap: Applying properties locId={LocId} floorId={FloorId} floorMapId={FloorMapId} showRoom={ShowRoom} action={Action}",
                    mapControlProperties.MeridianLocationId, mapControlProperties.MeridianFloorId, mapControlProperties.MeridianFloorMapId, mapControlProperties.MeridianShowRoom, mapControlProperties.MapRequest?.Action);
                // Subscribers receive the properties synchronously, before the placemark selection
                // below runs.
                this.MapControlPropertiesCreated?.Invoke(mapControlProperties);

                // After location/floor/floorMapId set, select placemark via MapControl if available
                if (selectionArgs != null)
                {
                    // Both branches mark the exhibitor as processed, so OnAppearing will skip a
                    // repeat of this same request.
                    if (MapControl != null)
                    {
                        Logger.LogInformation("[MarketMapsTabVM] SetUpMap: Selecting placemark via MapControl");
                        MapControl.OnPlacemarkClicked(selectionArgs);
                        _lastProcessedExhibitorSession = _exhibitorId; // Mark this exhibitor as processed
                    }
                    else
                    {
                        Logger.LogInformation("[MarketMapsTabVM] SetUpMap: MapControl not yet available; executing PlacemarkClickedCommand fallback");
                        // Without MapControl, the command pushes the exhibitor details page
                        // directly through PlacemarkClickedAsync.
                        PlacemarkClickedCommand.Execute(selectionArgs);
                        _lastProcessedExhibitorSession = _exhibitorId;
                    }
                }

                // If a directions request arrived earlier (before MapControl present), execute now
                if (_hasPendingDirectionsRequest && MapControl != null && !_directionsInProgress)
                {
                    Logger.LogInformation("[MarketMapsTabVM] SetUpMap: Executing pending directions");
                    // The pending flag is cleared before invoking, so a deferred request is
                    // replayed at most once.
                    _hasPendingDirectionsRequest = false;
                    _directionsInProgress = true;
                    // EventArgs.Empty is passed because the original placemark arguments are not
                    // stored with the pending flag.
                    MapControl.OnRequestDirections(EventArgs.Empty);
                    // Reset re-entrancy guard after a short delay
                    _ = Task.Delay(600).ContinueWith(_ => _directionsInProgress = false);
                }
            }
            catch (Exception e)
            {
                this.Alert(e);
            }
        }

        #endregion

        #region PlacemarkClickedCommand

        /// <summary>
        /// Generates PlacemarkClickedCommand; the returned task completes once the page push is
        /// issued, and the response callback runs whenever navigation delivers the result.
        /// </summary>
        [RelayCommand]
        private Task PlacemarkClickedAsync(PlacemarkClickEventArgs args)
        {
            // Passes the base Id as MarketId and the placemark's Location as ExhibitorLocationId.
            appNavigation.Push<MapExhibitorDetailsViewModel, (bool directionsInvoked, string exhibitorId)>(
                new Dictionary<string, object>
                {
                    {"MarketId", Id},
                    {"ExhibitorLocationId", args.Location}
                },
                response =>
                {
                    var (directionsInvoked, exhibitorId) = response;
                    // Used only for logging; the branch below checks the same two conditions
                    // again.
                    var mapReady = MapControl != null && !_directionsInProgress;
                    Logger.LogInformation("[MarketMapsTabVM] PlacemarkClickedAsync: directionsInvoked={Invoked} mapReady={MapReady}", directionsInvoked, mapReady);

                    if (directionsInvoked)
                    {
                        // When the map is missing or a directions call ran within the last 600 ms,
                        // the request is deferred to the next SetUpMap rather than dropped.
                        if (MapControl != null && !_directionsInProgress)
                        {
                            Logger.LogInformation("[MarketMapsTabVM] PlacemarkClickedAsync: Start directions now");
                            _directionsInProgress = true;
                            // Directions handled within popup; trigger MapControl flow
                            MapControl.OnRequestDirections(args);
                            // Reset re-entrancy guard after a short delay
                            _ = Task.Delay(600).ContinueWith(_ => _directionsInProgress = false);
                        }
                        else
                        {
                            Logger.LogInformation("[MarketMapsTabVM] PlacemarkClickedAsync: Deferring directions until map ready");
                            _hasPendingDirectionsRequest = true;
                        }
                        // Directions take priority, so a response carrying both the directions
                        // flag and an exhibitor id never opens showroom details.
                        return;
                    }
                    if (!string.IsNullOrEmpty(exhibitorId))
                    {
                        Logger.LogInformation("[MarketMapsTabVM] PlacemarkClickedAsync: Navigate to showroom details exhibitorId={ExhibitorId}", exhibitorId);
                        this.ShowroomDetails(exhibitorId);
                    }
                });

            return Task.CompletedTask;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Gets called when the market id gets set.
        /// </summary>
        protected override void OnMarketIdChanged()
        {
            base.OnMarketIdChanged();

            // Parse market logo ID.
            this.UpdateMarketLogoUrl();
        }

        #endregion
    }
}

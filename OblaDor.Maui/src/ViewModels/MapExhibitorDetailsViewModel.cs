/*
 * Shows an exhibitor chosen on a floor map and lets the user add it to their market plan. Shell
 * navigation supplies MarketId and ExhibitorLocationId as query properties, and details load on
 * the first appearance only. The brand service resolves the exhibitor for the current user by
 * floor-map id. Building, floor and showroom come from the location id text itself, and the room
 * id comes from the matching showroom. HasMarketPlan starts from the lookup and is set once an add
 * succeeds.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Models;
using Microsoft.Maui.Devices;
using Microsoft.Extensions.Logging;
using OperationCanceledException = System.OperationCanceledException;
using Exception = System.Exception;
using IAlertService = OblaDor.Maui.Interfaces.IAlertService;
using IAppNavigation = OblaDor.Maui.Interfaces.IAppNavigation;
using global::OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.ViewModels;

[QueryProperty(nameof(MarketId), nameof(MarketId))]
[QueryProperty(nameof(ExhibitorLocationId), nameof(ExhibitorLocationId))]
public partial class MapExhibitorDetailsViewModel : BaseResultPageModel<(bool result, string location)>, ITransientViewModel
{
    private readonly IAppStateManager _appStateManager;
    private readonly IBrandService _brandService;
    private readonly IMarketPlanService _marketPlanService;
    private readonly IAppNavigation _appNavigation;
    private readonly IExceptionHandlerService _exceptionHandlerService;

    [ObservableProperty]
    private int _marketId;

    [ObservableProperty] 
    private string _exhibitorLocationId;

    [ObservableProperty] 
    private MapExhibitorDetails _exhibitorDetails;

    [ObservableProperty] 
    private bool _hasMarketPlan;

    public MapExhibitorDetailsViewModel(ILogger<MapExhibitorDetailsViewModel> logger, 
        IDataSourceManager dataSourceManager, 
        IAlertService alertService,
        IBrandService brandService,
        IAppStateManager appStateManager,
        IMarketPlanService marketPlanService,
        IAppNavigation appNavigation,
        IExceptionHandlerService exceptionHandlerService)
        : base(logger, dataSourceManager, alertService)
    {
        _appStateManager = appStateManager;
        _brandService = brandService;
        _marketPlanService = marketPlanService;
        _appNavigation = appNavigation;
        _exceptionHandlerService = exceptionHandlerService;
    }

    public override async Task OnAppearing(bool firstAppearing)
    {
        await base.OnAppearing(firstAppearing);
        
        if (firstAppearing)
        {
            LoadDetails();
        }
    }

    private void LoadDetails()
    {
        // The lookup may return null, and every later read of it is null-conditional, so an
        // unknown location still yields details with the parsed location parts.
        var entity = _brandService.GetExhibitorByFloorMapId(_appStateManager.AppState.User.Id, MarketId, ExhibitorLocationId);
        // Parts are split on "|" and trimmed, e.g. "B1 | 3 | 310" gives Building "B1", Floor "3",
        // Showroom "310". Empty parts are dropped, and ElementAtOrDefault leaves missing trailing
        // fields null.
        var splits = ExhibitorLocationId.Split("|", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        // Matching is case-insensitive and skips showrooms without a floorMapId. If nothing
        // matches, RoomId is null.
        var showRoomId = entity?.Exhibitor?.showrooms?
            .FirstOrDefault(x => !string.IsNullOrEmpty(x.floorMapId) && x.floorMapId.Equals(ExhibitorLocationId, StringComparison.OrdinalIgnoreCase))
            ?.roomId;

        ExhibitorDetails = new MapExhibitorDetails
        {
            Id = entity?.Exhibitor?.MetaId,
            Name = entity?.Exhibitor?.name,
            Building = splits.ElementAtOrDefault(0),
            Floor = splits.ElementAtOrDefault(1),
            Showroom = splits.ElementAtOrDefault(2),
            RoomId = showRoomId
        };
        // A missing entity counts as not on the plan.
        HasMarketPlan = entity?.IsOnMarketPlan ?? false;
    }

    [RelayCommand]
    private void AddExhibitorToPlan()
    {
        try
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);
            // HasMarketPlan is set only after this call returns, so a throwing add leaves the flag
            // unchanged.
            _marketPlanService.AddExhibitorToMarketPlan(_appStateManager.AppState.User.Id, MarketId, ExhibitorDetails.Id);
            HasMarketPlan = true;
        }
        catch (Exception e)
        {
            // Failures are passed to the exception handler and also shown to the user, and no
            // state is changed.
            _exceptionHandlerService.HandleThrownException(e);
            Alert(e);
        }
    }
}

/*
 * Adds two actions for one market plan item on top of the shared schedule model: a ScheduleVisible
 * flag that the show and close commands set and clear, and a removal of the item's exhibitor from
 * the current user's plan. The removal runs only after the user confirms, and OnItemDeleted is
 * raised once the removal succeeds.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.ViewModels;

public partial class MarketPlanMoreActionsViewModel(ILogger<MarketPlanMoreActionsViewModel> logger, IDataSourceManager dataSourceManager, IAlertService alertService, IAppStateManager appStateManager, IAppNavigation appNavigation, ILiveService liveService, IMarketService marketService, IMarketPlanService marketPlanService, IBrandService brandService, IExceptionHandlerService exceptionHandlerService, ISyncService syncService) : MarketPlanScheduleBaseModel(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, marketPlanService, exceptionHandlerService, syncService), ITransientViewModel
{
    private readonly IMarketPlanService _marketPlanService = marketPlanService;

    [ObservableProperty]
    private bool scheduleVisible;

    [RelayCommand]
    private void ShowSchedule()
    {
        ScheduleVisible = true;
    }

    [RelayCommand]
    private void CloseSchedule()
    {
        ScheduleVisible = false;
    }

    [RelayCommand]
    private void Remove()
    {
        // The removal runs inside the confirmation callback, so answering No leaves the plan
        // unchanged.
        alertService.ShowConfirmation("Confirm", "Are you sure you want to remove this exhibitor from your plan?", (accepted) =>
        {
            if (accepted)
            {
                try
                {
                    // Item is loaded by the base model once the dates and item id are set; if Item
                    // is still null here, the resulting exception goes to the catch block.
                    _marketPlanService.RemoveExhibitorFromMarketPlan(appStateManager.AppState.User.Id, Item.MarketPlanItem.marketId.Value, Item.MarketPlanItem.exhibitor_id);
                    // This line is skipped when the service call throws, so subscribers hear only
                    // of removals that succeeded.
                    OnItemDeleted?.Invoke();
                }
                catch (Exception ex)
                {
                    // The exception goes both to the handler service and to an alert for the user.
                    exceptionHandlerService.HandleThrownException(ex);
                    Alert(ex);
                }
            }
        }, "Yes", "No");
    }

    public event Action OnItemDeleted;
}

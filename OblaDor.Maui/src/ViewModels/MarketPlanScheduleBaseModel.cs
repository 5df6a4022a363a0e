/*
 * Base model for market plan schedule screens. Navigation fills the item id, the market's first
 * and last dates and the visited flag as query properties, which may arrive in any order. Once all
 * three of id, from date and to date are set, the item is loaded and a list of selectable days is
 * built. The save command then schedules the item on the first selected day, or unschedules it if
 * no day is selected.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Infrastructure.Logging;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.ComponentModel;


namespace OblaDor.Maui.ViewModels;

[QueryProperty(nameof(MarketPlanItemId), nameof(MarketPlanItemId))]
[QueryProperty(nameof(MarketFromDate), nameof(MarketFromDate))]
[QueryProperty(nameof(MarketToDate), nameof(MarketToDate))]
[QueryProperty(nameof(Visited), "MarketVisited")]
public abstract partial class MarketPlanScheduleBaseModel(ILogger<MarketPlanScheduleBaseModel> logger, IDataSourceManager dataSourceManager, IAlertService alertService, IAppStateManager appStateManager, IAppNavigation appNavigation, ILiveService liveService, IMarketService marketService, IMarketPlanService marketPlanService, IExceptionHandlerService exceptionHandlerService, ISyncService syncService) : BaseMarketPageModel(logger, dataSourceManager, alertService, appStateManager, appNavigation, liveService, marketService, exceptionHandlerService, syncService)
{
    private readonly IMarketPlanService _marketPlanService = marketPlanService;

    [ObservableProperty]
    private string _marketPlanItemId;

    [ObservableProperty]
    private DateTime _marketFromDate;

    [ObservableProperty]
    private DateTime _marketToDate;

    [ObservableProperty]
    private ObservableCollection<MarketPlanScheduleDate> _scheduleDates;

    [ObservableProperty]
    private bool _showConfirmButton;

    [ObservableProperty]
    private IMarketPlanItemDataModel _item;

    [ObservableProperty]
    private bool _visited;

    /// <summary>
    /// This runs again on every later change to the id or either date, reloading the item and
    /// replacing the list.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName is nameof(MarketFromDate) or nameof(MarketToDate) or nameof(MarketPlanItemId))
        {
            // A default DateTime means that date has not arrived yet.
            if (MarketFromDate != default && MarketToDate != default  && !string.IsNullOrEmpty(MarketPlanItemId))
            {
                Item = _marketPlanService.GetMarketPlanItemDataModel(MarketPlanItemId);
                // This exception is not caught here; it propagates out of the property setter that
                // raised the change.
                ArgumentNullException.ThrowIfNull(Item, nameof(Item));

                ScheduleDates = CreateScheduleDates(MarketFromDate, MarketToDate, Item.MarketPlanItem?.schedule?.dateTime?.Date);
            }
        }

        // This is recalculated only when the whole collection is replaced, not when one entry's
        // Selected value changes.
        if (e.PropertyName == nameof(ScheduleDates))
        {
            ShowConfirmButton = ScheduleDates != null && ScheduleDates.Any(x => x.Selected);
        }
    }

    [RelayCommand]
    private void DateSelected()
    {
        // Set without checking the entries, because changes inside the list do not reach the
        // handler above.
        ShowConfirmButton = true;
    }

    [RelayCommand]
    private void SaveSchedule()
    {
        try
        {
            ArgumentNullException.ThrowIfNull(MarketPlanItemId, nameof(MarketPlanItemId));

            // If several entries are selected, only the first one is used.
            var date = ScheduleDates?.FirstOrDefault(x => x.Selected)?.Date;
            if (date != null)
            {
                _marketPlanService.ScheduleMarketPlanItem(MarketPlanItemId, date.Value);
            }
            else
            {
                _marketPlanService.UnscheduleMarketPlanItem(MarketPlanItemId);
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            Alert(ex);
        }
    }

    private ObservableCollection<MarketPlanScheduleDate> CreateScheduleDates(DateTimeOffset? fromDate, DateTimeOffset? toDate, DateTime? selectedDate)
    {
        int dayCount = 0;

        if (toDate.HasValue && fromDate.HasValue)
        {
            // Both values are cut to midnight, and the range includes both ends; for example, day
            // 3 to day 5 gives 2 + 1 = 3 entries. If toDate is before fromDate, the count is zero
            // or less and the loop adds nothing.
            dayCount = Convert.ToInt32((toDate.Value.Date - fromDate.Value.Date).TotalDays + 1);
        }

        var scheduleDates = new List<MarketPlanScheduleDate>();

        if (fromDate.HasValue)
        {
            for (int i = 0; i < dayCount; ++i)
            {
                var scheduledDate = fromDate.Value.Date.AddDays(i);

                // The day already saved in the schedule is preselected; if nothing is scheduled,
                // today is preselected when it falls within the range.
                scheduleDates.Add(new MarketPlanScheduleDate
                {
                    Date = scheduledDate,
                    Selected = selectedDate == scheduledDate.Date || (selectedDate == null && DateTime.Now.Date == scheduledDate.Date)
                });
            }
        }

        // An extra entry with default values is added only when some day is already selected.
        if (scheduleDates.Any(x => x.Selected))
        {
            scheduleDates.Add(new MarketPlanScheduleDate());
        }

        return new ObservableCollection<MarketPlanScheduleDate>(scheduleDates);
    }
}

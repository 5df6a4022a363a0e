/*
 * Loads and saves the note of one market plan item. ApplyQueryAttributes reads the market and
 * exhibitor ids from the navigation query and fills Note with the first saved note value for the
 * current user. AddNote saves the bound Note under those same ids and then closes the drawer.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// The showroom notes drawer (Views/ShowroomNotesPopup.xaml), opened by ExhibitorProfilePageModel.OpenShowroomNotes
/// with MarketId (int) and ExhibitorId. It shows the item's saved note and saves the edited one.
/// </summary>
public partial class ShowroomNotesViewModel(
    ILogger<ShowroomNotesViewModel> logger,
    IDataSourceManager dataSourceManager,
    IAlertService alertService,
    IAppStateManager appStateManager,
    IAppNavigation appNavigation,
    IMarketPlanService marketPlanService,
    IExceptionHandlerService exceptionHandlerService)
    : BasePageModel(logger, dataSourceManager, alertService), IQueryAttributable, ITransientViewModel
{
    private int marketId;
    private string exhibitorId = string.Empty;

    [ObservableProperty]
    private string? note;

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Only a boxed int is accepted, so a string such as "12" or a missing key gives 0. An
        // ExhibitorId that is missing or not a string becomes empty.
        marketId = query.TryGetValue("MarketId", out var marketIdObj) && marketIdObj is int id ? id : 0;
        exhibitorId = query.TryGetValue("ExhibitorId", out var exhibitorIdObj) ? exhibitorIdObj as string ?? string.Empty : string.Empty;

        try
        {
            // Each ?. step gives null when the plan item, its item, its notes or the first note is
            // missing, so Note stays null and the editor starts blank.
            Note = marketPlanService.GetMarketPlanItemDataModel(appStateManager.AppState.User.Id, marketId, exhibitorId)
                ?.MarketPlanItem?.notes?.FirstOrDefault()?.value;
        }
        catch (Exception ex)
        {
            exceptionHandlerService.HandleThrownException(ex);
            Alert(ex);
        }
    }

    [RelayCommand]
    private void AddNote()
    {
        try
        {
            IsBusy = true;
            // The service refuses an empty note with InvalidDataException("Note is required").
            marketPlanService.SaveNote(appStateManager.AppState.User.Id, marketId, exhibitorId, Note ?? string.Empty);
            // Pop runs only after SaveNote returns. If SaveNote throws, the drawer stays open and
            // the typed text is kept.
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
}

/*
 * Code-behind that flips the view model's Searching flag from search bar events: focus turns it
 * on, while cancelling or submitting drops focus, hides the keyboard and turns it off.
 */
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class AddMarketPlanPage : BaseContentPage<AddMarketPlanViewModel>
{
    public AddMarketPlanPage(
        AddMarketPlanViewModel addMarketPlanViewModel,
        IExceptionHandlerService exceptionHandlerService,
        ILogger<AddMarketPlanPage> logger) : base(addMarketPlanViewModel, exceptionHandlerService, logger)
    {
        InitializeComponent();
    }
    
    private void PlanSearchBar_Focused(object sender, FocusEventArgs e)
    {
        // This handler is the only place on this page that sets Searching to true.
        ViewModel.Searching = true;
    }
    
    private void CancelSearch_Clicked(object sender, EventArgs e)
    {
        PlanSearchBar.Unfocus();
        PlanSearchBar.HideKeyboardAsync(CancellationToken.None);
        // Cancelling empties the query; submitting keeps the typed text.
        PlanSearchBar.Text = string.Empty;
        ViewModel.Searching = false;
    }

    private void PlanSearchBar_SearchButtonPressed(object sender, EventArgs e)
    {
        PlanSearchBar.Unfocus();
        PlanSearchBar.HideKeyboardAsync(CancellationToken.None);
        
        ViewModel.Searching = false;
    }
}

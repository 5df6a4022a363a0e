using Microsoft.Maui.Controls;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Views;

public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel>
{
    public ExhibitorProfilePage(ExhibitorProfilePageModel exhibitorProfilePageModel,
        IExceptionHandlerService exceptionHandlerService, ILogger<ExhibitorProfilePage> logger)
        : base(exhibitorProfilePageModel, exceptionHandlerService, logger)
    {
        InitializeComponent();
#if IOS
         Shell.SetPresentationMode(this, PresentationMode.Modal);
#else
        Shell.SetPresentationMode(this, PresentationMode.ModalAnimated);
#endif
    }

    /// <summary>
    /// The page's view model under the name the tab handlers use.
    /// </summary>
    private ExhibitorProfilePageModel Model => ViewModel;

    private void OnTabTapped(object sender, EventArgs e)
    {
        if (sender is not View { BindingContext: ExhibitorTab tab })
        {
            return;
        }

        // IndexOf gives -1 if the tapped tab is not in TabItems, and that value is assigned as the
        // selected index unchanged.
        this.Model.SelectedTabIndex = this.Model.TabItems.IndexOf(tab);
    }

    private void OnCarouselPositionChanged(object? sender, PositionChangedEventArgs e)
    {
        // Only writes the index when it differs, so a carousel move caused by a tab tap does not
        // set the same value again.
        if (this.Model.SelectedTabIndex != e.CurrentPosition)
        {
            this.Model.SelectedTabIndex = e.CurrentPosition;
        }
    }
}

/*
 * A drawer-style view for showroom notes, whose constructor hands its view model and services to
 * the generic base and then builds the markup-defined layout.
 */
namespace OblaDor.Maui.Views;
using Microsoft.Extensions.Logging;

using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;

public partial class ShowroomNotesPopup : Drawer<ShowroomNotesViewModel>
{
    public ShowroomNotesPopup(ShowroomNotesViewModel baseViewModel,
    IExceptionHandlerService exceptionHandlerService,
    IAppNavigation appNavigation,
    ILogger<ShowroomNotesPopup> logger) : base(baseViewModel, exceptionHandlerService, appNavigation, logger)
    {
        // Creates the controls declared in the paired XAML file, so they exist only after this
        // call.
        InitializeComponent();
    }
}

/*
 * Binds a popup to its view model and forwards the popup's Opened and Closed events, with their
 * args, to the view model's OpenedCommand and ClosedCommand.
 */
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Core;

namespace OblaDor.Maui.Views;

public class BasePopup<TBasePopupPageModel> : AnimatedPopup where TBasePopupPageModel : BasePopupViewModel
{
    public TBasePopupPageModel ViewModel => (TBasePopupPageModel)BindingContext;
    public BasePopup(TBasePopupPageModel basePopupPageModel)
	{
        BindingContext = basePopupPageModel;
        Opened += BasePopup_Opened;
        Closed += BasePopup_Closed;
    }

    private void BasePopup_Opened(object? sender, PopupOpenedEventArgs e)
    {
        ViewModel.OpenedCommand.Execute(e);
    }

    private void BasePopup_Closed(object? sender, PopupClosedEventArgs e)
    {
        ViewModel.ClosedCommand.Execute(e);
    }
}

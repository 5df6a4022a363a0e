/*
 * Code-behind for the exhibitor details popup, which passes its injected view model to the base
 * popup before loading the XAML.
 */
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

public partial class MapExhibitorDetailsPopupPage : BasePopup<MapExhibitorDetailsPopupViewModel>
{
    public MapExhibitorDetailsPopupPage(MapExhibitorDetailsPopupViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}

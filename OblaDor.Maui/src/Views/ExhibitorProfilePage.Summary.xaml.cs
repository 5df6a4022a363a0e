using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;
/// <summary>
/// Profile of the selected company / exhibitor.
/// </summary>
public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel> {
}

using OblaDor.Maui.Utilities;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewModels.ProfileView;

namespace OblaDor.Maui.Views;

public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel>
{
}

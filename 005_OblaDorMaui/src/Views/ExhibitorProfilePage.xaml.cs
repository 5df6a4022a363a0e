using Microsoft.Maui.Controls;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel>
{
}

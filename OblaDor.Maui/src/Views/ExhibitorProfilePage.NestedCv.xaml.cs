/*
 * Nests a sealed partial class inside ExhibitorProfilePage; its only member here is an empty
 * constructor.
 */
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel>
{
    sealed partial class cv
    {
        public cv()
        {
        }
    }
}

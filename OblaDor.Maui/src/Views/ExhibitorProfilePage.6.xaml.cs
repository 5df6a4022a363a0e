/*
 * Declares part of a content page whose base class is parameterized with
 * ExhibitorProfilePageModel; its constructor does nothing.
 */
using OblaDor.Lib;
using OblaDor.Maui.ViewModels;
using OblaDorCommon.Utils;

namespace OblaDor.Maui.Views;

public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel>
{
	public ExhibitorProfilePage()
	{
	}
}

/*
 * Builds the exhibitor profile page from its injected page model and copies the exhibitor
 * description into the page.
 */
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel>
{
	public ExhibitorProfilePage(ExhibitorProfilePageModel viewModel) : base(viewModel)
	{
		InitializeComponent();

        // Must follow InitializeComponent, which creates Description; a null Source leaves the
        // text null.
        Description.Text = ViewModel.Source?.Description;
    }
}

/*
 * Code-behind for a content view that takes its AuthFrameViewModel from the app's resolver.
 */
using OblaDor.Maui.Helpers;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewsPartial;
using Microsoft.Maui.Layouts;

namespace OblaDor.Maui.Views;

public partial class AuthFrameView : ContentView
{
	public AuthFrameView()
	{
		// Bindings in this view resolve against the view model returned here.
		BindingContext = ResolverHelper.GetViewModel<AuthFrameViewModel>();
	}
}

/*
 * Code-behind that builds this content view from its XAML markup when constructed.
 */
namespace OblaDor.Maui.Views;

public partial class ExhibitorOverviewContentView : ContentView
{
	public ExhibitorOverviewContentView()
	{
    InitializeComponent();
    _ = BindingContext;
	}
}

/*
 * Code-behind for a MAUI content view whose XAML layout is compiled at build time.
 */
namespace OblaDor.Maui.ViewsPartial
{
	[global::Microsoft.Maui.Controls.Xaml.XamlCompilation(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
	public partial class MarketCardView : global::Microsoft.Maui.Controls.ContentView
	{
		public MarketCardView()
		{
			// Builds the XAML-declared elements, so named children exist only after this call.
			InitializeComponent();
		}
	}
}

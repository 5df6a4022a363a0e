/*
 * A MAUI content view whose content comes entirely from its compiled XAML markup.
 */
namespace OblaDor.Maui.ViewsPartial;
[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class ConcurrentMarketCardView : global::Microsoft.Maui.Controls.ContentView
{
    public ConcurrentMarketCardView()
    {
        // Without this call the XAML-declared content is never built.
        InitializeComponent();
    }
}

/*
 * Code-behind for a content view whose XAML layout is compiled at build time and loaded when it is
 * constructed.
 */
using Microsoft.Maui.Controls.Xaml;

namespace OblaDor.Maui.ViewsPartial;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketPlanItemCardSeeAllView : ContentView
{
    public MarketPlanItemCardSeeAllView() {
        InitializeComponent();
    }
}

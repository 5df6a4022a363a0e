/*
 * Code-behind for a content view that loads its XAML-defined layout when it is constructed.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.ViewsPartial;

public partial class MarketPlans : ContentView
{
    public MarketPlans() {
        InitializeComponent();
    }
}

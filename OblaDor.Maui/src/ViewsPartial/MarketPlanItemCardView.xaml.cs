using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Models;
using Microsoft.Maui.Controls.Xaml;

namespace OblaDor.Maui.ViewsPartial;

/// <summary>
/// Represents a custom view for displaying a market plan item card.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketPlanItemCardView : ContentView
{
    /// <summary>
    /// InitializeComponent loads the compiled XAML layout; any code touching named child elements
    /// must come after this call.
    /// </summary>
    public MarketPlanItemCardView() {
        InitializeComponent();
    }
}

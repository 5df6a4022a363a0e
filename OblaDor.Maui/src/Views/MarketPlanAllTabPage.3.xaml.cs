/*
 * Builds a market-plan tab page by passing its view model to the shared market-tab base page and
 * loading the page's XAML layout.
 */
using OblaDor.Maui.Models;
using OblaDor.Maui.Services;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views.Helpers;
using Couchbase.Lite.Sync;
using Syncfusion.Maui.Toolkit.TextInputLayout;

namespace OblaDor.Maui.Views
{
    public partial class MarketPlanAllTabPage : BaseMarketTabContentPage<MarketPlanAllTabViewModel>
    {
        public MarketPlanAllTabPage(MarketPlanAllTabViewModel viewModel) : base(viewModel)
        {
            // Creates the controls declared in the XAML, so code that uses named elements must run
            // after this call.
            InitializeComponent();
            
        }

    }
}

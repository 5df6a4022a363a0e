/*
 * Builds the market plan tab page by passing the view model to the base page, loading the XAML
 * layout, then binding the page's elements to a view model.
 */
#region

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.Maui.Scheduler;
using OblaDor.Maui.Models;
using OblaDor.Maui.Services;
using OblaDor.Maui.ViewModels;
using Syncfusion.Maui.Toolkit.EffectsView;
using OblaDor.Maui.Features.Common.Dtos;

#endregion

namespace OblaDor.Maui.Views;

public partial class MarketPlanTabPage : BaseMarketTabContentPage<MarketPlanTabViewModel>
{
    public MarketPlanTabPage(MarketPlanTabViewModel? viewModel) : base(viewModel)
    {
        this.InitializeComponent();
        // Binds to the MarketPlanTabViewModel property, not to the viewModel argument, which is
        // declared nullable.
        this.BindingContext = this.MarketPlanTabViewModel;
    }
}

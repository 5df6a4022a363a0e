/*
 * Declares five private boolean flags on the market plan tab page, whose base page is generic over
 * its view model; they are only declared here, and each one starts as false.
 */
using OblaDor.Maui.Helpers;
using OblaDor.Maui.Messages;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views.MarketPlan;
using OblaDor.Maui.Views.Popups;
using OblaDor.Maui.Views.Popups.MarketPlan;
using OblaDor.Core.Models;
using OblaDor.Models.Models;
using CommunityToolkit.Maui.Extensions;
using MediatR;

namespace OblaDor.Maui.Views;

public partial class MarketPlanTabPage : BaseMarketTabContentPage<MarketPlanTabViewModel>
{
    /// <summary>
    /// Without an initializer this flag starts false, the same value the date-picker flag is given
    /// explicitly.
    /// </summary>
    private bool _isUpdatingCategoryFromAnalysis;

    // Supplier filter
    private bool _isUpdatingSupplierFromFilter;

    // Product code filter
    private bool _isUpdatingProductCodeFromFilter;

    // Product name filter
    private bool _isUpdatingProductNameFromFilter;

    // Date picker initialization flag
    private bool _isInitializingDatePickers = false;
}

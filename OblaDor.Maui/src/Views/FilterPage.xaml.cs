/*
 * Filter page that hands its view model and services to the base page and keeps accordion sections
 * from expanding when their sub-filter has no values.
 */
using Microsoft.Extensions.Logging;
using Syncfusion.Maui.Toolkit.Accordion;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views;

public partial class FilterPage : BaseContentPage<FilterViewModel>
{
    public FilterPage(FilterViewModel filterViewModel, IExceptionHandlerService exceptionHandlerService, ILogger<FilterPage> logger)
        : base(filterViewModel, exceptionHandlerService, logger)
    {
        InitializeComponent();
    }

    private void SfAccordion_OnExpanding(object? sender, ExpandingAndCollapsingEventArgs e)
    {
        var subFilterValues = ViewModel.SubFilterModels[e.Index].SubFilterValues;
        // A null or empty SubFilterValues list cancels the expansion, so that section stays
        // collapsed; one or more values let it open.
        e.Cancel = (subFilterValues is null || !subFilterValues.Any());
    }
}

namespace OblaDor.Maui.Views;

using Application.Interfaces.Collections;
using CommunityToolkit.Maui.Core.Extensions;
using Converters;
using Models;
using Core.Services;
using Microsoft.Extensions.Logging;
using ViewModels;

/// <summary>
/// The Market list page view.
/// </summary>
public partial class AllMarketsPage : BaseContentPage<AllMarketsPageModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AllMarketsPage"/> class.
    /// </summary>
    /// <param name="allMarketsPageModel">The associated <see cref="AllMarketsPageModel"/>.</param>
    /// <param name="exceptionHandlerService">The associated <see cref="IExceptionHandlerService"/>.</param>
    /// <param name="logger">The associated <see cref="ILogger{TCategoryName}"/> for the current class.</param>
    public AllMarketsPage(
        AllMarketsPageModel allMarketsPageModel,
        IExceptionHandlerService exceptionHandlerService,
        ILogger<AllMarketsPage> logger) : base(allMarketsPageModel, exceptionHandlerService, logger)
    {
         InitializeComponent();
    }

    /// <summary>
    /// Wired by name from the TryAgainTapped of the empty view in the XAML, which shows only when
    /// the page is neither busy nor refreshing the markets query; renaming needs both files
    /// changed.
    /// </summary>
    private void Button_OnTryAgainClicked(object sender, EventArgs e)
    {
        // Retry goes through the pull-to-refresh control rather than the view model, so a retry
        // looks the same as a manual pull.
        this.PullToRefresh.StartRefreshing();
    }
}

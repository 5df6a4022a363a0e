/*
 * Holds an observable copy of one market's details for binding, taken from an IMarketDataModel.
 * The parameterless constructor leaves every property at its default. The other constructor fills
 * the properties through Update. Update can be called again later to refresh the same instance.
 * Each assignment goes through the generated property setter, so bound views are notified of the
 * change.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.ViewModels;

public partial class MarketViewModel : BaseViewModel
{
    [ObservableProperty] public DateTimeOffset? fromDate;
    [ObservableProperty] public string[]? headlines;

    [ObservableProperty] public int? marketId;
    [ObservableProperty] public string? channelName;
    [ObservableProperty] public string? season;
    [ObservableProperty] public DateTimeOffset? toDate;
    /// <summary>
    /// Update never assigns this property, so it keeps whatever value was last set from elsewhere.
    /// </summary>
    [ObservableProperty] public bool isUserRegistered;
    [ObservableProperty] public string? shortChannelName;
    [ObservableProperty] public Core.Models.Category[]? categories;
    [ObservableProperty] public Core.Models.FloorPlan? floorplan;
    [ObservableProperty] public string? heroImageUrl;

    public MarketViewModel() { }

    public MarketViewModel(IMarketDataModel dataModel)
    {
        Update(dataModel);
    }

    /// <summary>
    /// When Market is null, every property set here becomes null. When only channel is null, just
    /// the two channel names become null.
    /// </summary>
    public void Update(IMarketDataModel dataModel)
    {
        this.FromDate = dataModel.Market?.fromDate;
        this.Headlines = dataModel.Market?.headlines;

        this.MarketId = dataModel.Market?.marketId;
        this.ChannelName = dataModel.Market?.channel?.channelName;
        this.Season = dataModel.Market?.season;
        this.ToDate = dataModel.Market?.toDate;
        this.ShortChannelName = dataModel.Market?.channel?.channelShortName;
        this.Categories = dataModel.Market?.categories;
        this.Floorplan = dataModel.Market?.floorPlan;
        this.HeroImageUrl = dataModel.Market?.heroImageUrl;
    }
}

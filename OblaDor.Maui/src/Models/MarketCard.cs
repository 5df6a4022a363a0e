/*
 * Flattens an IAllMarketDataModel into display fields for a market card, including one card per
 * concurrent market; Update can be called again to refresh the same instance in place.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Models;

public class MarketCard
{
    public int Index { get; set; }
    public string EventCode { get; set; }
    private DateTimeOffset? fromDate;
    /// <summary>
    /// Reads as default(DateTimeOffset) when the source has no date, so callers get a value rather
    /// than null; ToDate works the same way.
    /// </summary>
    public DateTimeOffset FromDate => fromDate ?? default;
    public string[] Headlines { get; set; }
    public int? MarketId { get; set; }
    public string ChannelName { get; set; }
    public string Season { get; set; }

    public string HeroImageUrl { get; set; }

    private DateTimeOffset? toDate;
    public DateTimeOffset ToDate => toDate ?? default;

    public Boolean IsUserRegistered { get; set; }

    public ConcurrentMarketCard[] ConcurrentMarketCards { get; set; }

    public MarketCard(IAllMarketDataModel dataModel, int index)
    {
        Update(dataModel, index);
    }

    public void Update(IAllMarketDataModel dataModel, int index)
    {
        Index = index;
        EventCode = dataModel.Market?.eventCode;
        fromDate = dataModel.Market?.fromDate;
        Headlines = dataModel.Market?.headlines;
        MarketId = dataModel.Market?.marketId;
        ChannelName = dataModel.Market?.channel?.channelName;
        Season = dataModel.Market?.season;
        toDate = dataModel.Market?.toDate;
        // Registration presence alone marks the user as registered; this must be set before the
        // concurrent cards below, which each receive the flag.
        IsUserRegistered = dataModel.Registration != null;
        HeroImageUrl = dataModel.Market?.heroImageUrl;

        // ConcurrentMarketCards is always replaced with a fresh array, empty when the market or
        // its concurrent markets are missing.
        List<ConcurrentMarketCard> marketCards = new List<ConcurrentMarketCard>();

        if (dataModel.Market != null && dataModel.Market.concurrentMarkets != null)
        {
            foreach (ConcurrentMarket v in dataModel.Market.concurrentMarkets)
            {
                marketCards.Add(new ConcurrentMarketCard(v, this.IsUserRegistered));
            }
        }

        ConcurrentMarketCards = marketCards.ToArray();
    }

}

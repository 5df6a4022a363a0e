/*
 * Market model for a show: its dates, enrollment window, codes, image links and nested categories,
 * channel, concurrent markets, floor plan and market information. The copy constructor first lets
 * Entity copy its own state through base(market), then builds new nested objects through each
 * nested type's copy constructor, while dates, numbers and strings are assigned directly. ToString
 * prefixes the Entity text with the market's identifying fields and dates.
 */
using OblaDor.Maui.Core.Extensions;

namespace OblaDor.Maui.Core.Models
{
    /// <summary>
    /// Market, also called a show, with its dates, categories, floor plan and display assets.
    /// </summary>
    public class Market : Entity
    {
        /// <summary>
        /// Every property is nullable, and the copy constructor keeps a null as null instead of
        /// putting in a default.
        /// </summary>
        public Category[]? categories           { get; set; }
        public Channel? channel                 { get; set; }
        public ConcurrentMarket[]? concurrentMarkets    { get; set; }
        public DateTimeOffset? cycleFromDate    { get; set; }
        public DateTimeOffset? cycleToDate      { get; set; }
        public DateTimeOffset? enrollmentEndDate { get; set; }
        public DateTimeOffset? enrollmentStartDate { get; set; }
        public string? eventCode                { get; set; }
        public FloorPlan? floorPlan             { get; set; }
        public DateTimeOffset? fromDate         { get; set; }
        public string[]? headlines              { get; set; }
        public bool? isSELVELIXRegistration      { get; set; }
        public int? marketId                    { get; set; }
        public MarketInformation[]? marketInformation { get; set; }
        public string? name                     { get; set; }
        public string? registeredBackgroundImageUrl { get; set; }
        public string? registrationLink         { get; set; }
        public string? season                   { get; set; }
        public string? siteCode                 { get; set; }
        public DateTimeOffset? toDate           { get; set; }
        public string? unRegisteredBackgroundImageUrl { get; set; }
        public string? eventLogoUrl             { get; set; }
        public string? heroImageUrl             { get; set; }

        /// <summary>
        /// Leaves every property null until it is set.
        /// </summary>
        public Market()
        {
        }

        // Copy constructor
        public Market(Market market) : base(market)
        {
            // Categories are copied recursively, so the category tree is not shared with the
            // source.
            if (market.categories != null)
            {
                // A new list is built for each copy and turned into an array at the end. A source
                // array of three categories gives a new array of three new Category objects in the
                // same order, and an empty source array gives an empty array rather than null.
                List<Category> categories = [];

                foreach(var category in market.categories)
                {
                    categories.Add(new Category(category));
                }

                this.categories = categories.ToArray();
            }

            // Channel, concurrent markets, floor plan and market information are copied only when
            // present. A null stays null.
            if(market.channel != null)
            {
                channel = new Channel(market.channel);
            }

            if(market.concurrentMarkets != null)
            {
                // Same pattern as categories: one new ConcurrentMarket per element, in source
                // order.
                List<ConcurrentMarket> concurrentMarkets = [];

                foreach(var concurrentMarket in market.concurrentMarkets)
                {
                    concurrentMarkets.Add(new ConcurrentMarket(concurrentMarket));
                }

                this.concurrentMarkets = concurrentMarkets.ToArray();
            }

            // DateTimeOffset is a value type, so each date is copied by value, and changing it on
            // the copy cannot affect the source.
            cycleFromDate       = market.cycleFromDate;
            cycleToDate         = market.cycleToDate;
            enrollmentEndDate   = market.enrollmentEndDate;
            enrollmentStartDate = market.enrollmentStartDate;
            eventCode           = market.eventCode;

            if(market.floorPlan != null)
            {
                floorPlan       = new FloorPlan(market.floorPlan);
            }

            // Headlines is a string array shared with the source, so replace it rather than edit
            // it in place.
            fromDate            = market.fromDate;
            headlines           = market.headlines;
            isSELVELIXRegistration = market.isSELVELIXRegistration;
            marketId            = market.marketId;

            if(market.marketInformation != null )
            {
                // Each MarketInformation entry is copied through its own copy constructor, so the
                // copy gets a new array and new elements.
                List<MarketInformation> marketInformation = [];

                foreach(var info in market.marketInformation)
                {
                    marketInformation.Add(new MarketInformation(info));
                }

                this.marketInformation = marketInformation.ToArray();
            }

            // Strings are immutable, so sharing these references cannot let a change on one market
            // show up in the other.
            name                = market.name;
            registeredBackgroundImageUrl    = market.registeredBackgroundImageUrl;
            registrationLink    = market.registrationLink;
            season              = market.season;
            siteCode            = market.siteCode;
            toDate              = market.toDate;
            unRegisteredBackgroundImageUrl  = market.unRegisteredBackgroundImageUrl;
            eventLogoUrl        = market.eventLogoUrl;
            heroImageUrl        = market.heroImageUrl;
        }

        /// <summary>
        /// Null values appear as empty text in the interpolated string, so a market with no
        /// marketId prints "marketId: " followed by nothing.
        /// </summary>
        public override string ToString()
        {
            // Shows only the identifying fields and dates, not the nested collections.
            return $"{base.ToString()} eventCode: {eventCode} marketId: {marketId} name: {name} fromDate: {fromDate} toDate: {toDate} cycleFromDate: {cycleFromDate} cycleToDate: {cycleToDate}";
        }
    }
}

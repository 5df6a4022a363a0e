/*
 * Passes requests for a market's content blocks straight to the content block repository,
 * forwarding the user, market id and area unchanged. Any filtering by area or user, and any
 * validation, happens in that repository.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Services
{
    /// <inheritdoc />
    public class MarketContentBlockService : IMarketContentBlockService
    {
        private readonly IMarketContentBlockRepository _marketContentBlockRepository;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="marketContentBlockRepository">An assigned <see cref="IMarketContentBlockRepository" />.</param>
        public MarketContentBlockService(IMarketContentBlockRepository marketContentBlockRepository)
        {
            _marketContentBlockRepository = marketContentBlockRepository;
        }

        /// <inheritdoc />
        public IEnumerable<IMarketContentBlockDataModel> GetMarketContentBlockItems(User user, int marketId, string area)
        {
            // Null or empty arguments are not checked here, so how they behave depends on the
            // repository.
            return _marketContentBlockRepository.GetMarketContentBlockItems(user, marketId, area);
        }
    }
}

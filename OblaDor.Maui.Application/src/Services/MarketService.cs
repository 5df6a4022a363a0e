/*
 * Market page queries passed straight to the market repository. Each method forwards its user and
 * market ID arguments unchanged and returns the repository's sequence as is, with no filtering,
 * caching or null checks of its own.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Services;

public class MarketService : IMarketService
{
    private readonly IMarketRepository _marketRepository;

    public MarketService(IMarketRepository marketRepository)
    {
        _marketRepository = marketRepository;
    }

    public IEnumerable<IAllMarketDataModel> GetAllMarketsPageItems(User user)
    {
        return _marketRepository.GetAllMarketsPageItems(user);
    }

    public IEnumerable<IScanAndGoDataModel> GetScanAndGoItem(User user, int marketId)
    {
        return _marketRepository.GetScanAndGoItem(user, marketId);
    }

    /// <summary>
    /// Unlike the other queries, this one takes no user, only the market ID.
    /// </summary>
    public IEnumerable<IMarketDataModel> GetMarketPageItem(int marketId)
    {
        return _marketRepository.GetMarketPageItem(marketId);
    }

    public IEnumerable<IProfileDataModel> GetProfileItem(User user, int marketId)
    {
        return _marketRepository.GetProfileItem(user, marketId);
    }
}

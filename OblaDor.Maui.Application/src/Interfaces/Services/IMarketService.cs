/*
 * Mirrors the four queries of IMarketRepository for all markets, scan-and-go, one market page and
 * a profile, returning the same data model types.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IMarketService
{
    IEnumerable<IAllMarketDataModel> GetAllMarketsPageItems(User user);
    IEnumerable<IScanAndGoDataModel> GetScanAndGoItem(User user, int marketId);
    IEnumerable<IMarketDataModel> GetMarketPageItem(int marketId);
    IEnumerable<IProfileDataModel> GetProfileItem(User user, int marketId);
}

/*
 * Returns data model sequences for all markets, scan-and-go, a single market and a profile. Every
 * query except the single-market one takes a User.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories
{
    public interface IMarketRepository
    {
        IEnumerable<IAllMarketDataModel> GetAllMarketsPageItems(User user);
        IEnumerable<IScanAndGoDataModel> GetScanAndGoItem(User user, int marketId);
        IEnumerable<IMarketDataModel> GetMarketPageItem(int marketId);
        IEnumerable<IProfileDataModel> GetProfileItem(User user, int marketId);
    }
}

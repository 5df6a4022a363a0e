/*
 * Declares a repository contract that returns sequences of data models for market list,
 * scan-and-go, single market and profile pages, selected by user, market id, or both.
 */
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories;

public interface IMarketRepositoryNew
{
    public IEnumerable<IAllMarketDataModel> GetAllMarketsPageItems(User user);
    public IEnumerable<IScanAndGoDataModel> GetScanAndGoItem(User user, int marketId);
    /// <summary>
    /// Unlike the other lookups, this one takes no user.
    /// </summary>
    public IEnumerable<IMarketDataModel> GetMarketPageItem(int marketId);
    public IEnumerable<IProfileDataModel> GetProfileItem(User user, int marketId);
}

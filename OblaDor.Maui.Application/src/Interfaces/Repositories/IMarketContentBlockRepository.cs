/*
 * Fetches content blocks for a user and market, narrowed to one area that is passed as a string.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories;

public interface IMarketContentBlockRepository
{
    IEnumerable<IMarketContentBlockDataModel> GetMarketContentBlockItems(User user, int marketId, string area);
}

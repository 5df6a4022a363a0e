/*
 * Mirrors IMarketContentBlockRepository: content blocks for a user, a market and an area string.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IMarketContentBlockService
{
    IEnumerable<IMarketContentBlockDataModel> GetMarketContentBlockItems(User user, int marketId, string area);
}

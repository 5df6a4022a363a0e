/*
 * Contract for marking a market plan item visited for a user and market, returning the outcome as
 * an Ardalis.Result.
 */
using Ardalis.Result;

namespace OblaDor.Maui.Application.Interfaces
{
    public interface IMarketPlanService
    {
        Result SetMarketPlanItemAsVisited(string userId, int marketId, string marketPlanItemId);
    }
}

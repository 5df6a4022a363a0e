/*
 * Contract for looking up a single MarketPlanItem by its string identifier.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces
{
    public interface IMarketPlanRepository
    {
        MarketPlanItem GetMarketPlanItem(string marketPlanItemId);
    }
}

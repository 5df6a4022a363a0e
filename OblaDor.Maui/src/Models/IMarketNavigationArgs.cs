/*
 * Marks navigation arguments that carry a settable buyer Market.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Models;

public interface IMarketNavigationArgs
{
    Market BuyerMarket { get; set; }
}

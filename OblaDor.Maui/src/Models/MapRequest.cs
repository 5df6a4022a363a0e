/*
 * Describes a request to open the map for a buyer market, optionally for a showroom, with an
 * action and a flag for using a simulated location.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Models;
public class MapRequest : IMarketNavigationArgs
{
    public Market BuyerMarket { get; set; }
    public Showroom Showroom { get; set; }
    public MapRequestAction Action { get; set; }
    public bool UseSimulatedLocation { get; set; }

    /// <summary>
    /// Only the market is required; by default there is no showroom, the action is ShowLocation and
    /// location is not simulated.
    /// </summary>
    public MapRequest(Market market, Showroom showroom = null, MapRequestAction action = MapRequestAction.ShowLocation, bool simulateLocation = false)
    {
        Action = action;
        BuyerMarket = market;
        Showroom = showroom;
        UseSimulatedLocation = simulateLocation;
    }
}

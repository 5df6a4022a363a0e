using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Models.Exhibitors;

/// <summary>
/// The exhibitor at a floor-map location and whether it is on the user's market plan.
/// </summary>
public class ExhibitorFloorMapModel
{
    public Exhibitor Exhibitor { get; set; } = null!;
    public bool IsOnMarketPlan { get; set; }
}

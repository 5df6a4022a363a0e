namespace OblaDor.Maui.Application.Models.Exhibitors;

/// <summary>
/// How many brands an exhibitor has and how many of them are on the user's market plan.
/// </summary>
public class ExhibitorBrandsSummaryModel
{
    public int BrandCount { get; set; }
    public int BrandsOnMarketPlanCount { get; set; }
}

/*
 * Lists the app's tabs, each with a fixed explicit integer value.
 */
namespace OblaDor.Maui.Infrastructure.Models
{
    public enum TabType
    {
        Home = 0,
        Search = 1,
        Plan = 2,
        PlanAll = 3,
        PlanScheduled = 4,
        Maps = 5,
        More = 6
    }
}

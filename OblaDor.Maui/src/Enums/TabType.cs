/*
 * Named tabs that routes and tab titles are mapped onto.
 */
namespace OblaDor.Maui.Enums;

public enum TabType
{
    Home,
    Search,
    Plan,
    PlanAll,
    PlanScheduled,
    Maps,
    More
}

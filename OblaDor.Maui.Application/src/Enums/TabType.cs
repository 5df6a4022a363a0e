/*
 * The five tabs the app distinguishes, declared in order from Home to More.
 */
namespace OblaDor.Maui.Application.Enums;

public enum TabType
{
    Home,
    Search,
    Plan,
    Maps,
    More,
}

/*
 * Lists the root pages, Startup, Landing and AllMarkets, that a route can map to.
 */
namespace OblaDor.Maui.Enums;

public enum RootPageType
{
    Startup,
    Landing,
    AllMarkets
}

/*
 * Places a market content block can appear; Unknown, zero, is the default value.
 */
namespace OblaDor.Maui.Enums
{
    public enum MarketContentBlockArea
    {
        Unknown = 0,
        HomeTab = 1,
        MoreTab = 2,
    }
}

/*
 * Kinds of market content block; Unknown, zero, is the default value.
 */
namespace OblaDor.Maui.Enums
{
    public enum MarketContentBlockType
    {
        Unknown = 0,
        MarketPlan = 1,
        FeaturedExhibitors = 2,
        IconPresets = 3,
        BigImage = 4,
    }
}

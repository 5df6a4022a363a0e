/*
 * Kinds of market content block. Unknown is first, so it is the default value.
 */
namespace OblaDor.Maui.Application.Models;

public enum MarketContentBlockType
{
    Unknown,
    MarketPlan,
    FeaturedContent,
    IconPresets,
    BigImage,
    MarketPlanCta,
}

/*
 * Areas a content block can belong to. Unknown is first, so it is the default value.
 */
namespace OblaDor.Maui.Application.Models;

public enum MarketContentBlockArea
{
    Unknown,
    HomeTab,
    MoreTab,
}

/*
 * Holds a single analytics string constant, the name of the navigated event.
 */
namespace OblaDor.Maui.Application.Analytics;

public static class AnalyticsConstants
{
	public const string NavigatedEvent = "Navigated";
}

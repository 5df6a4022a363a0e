/*
 * Gives the reason a pending navigation route was set: not applicable, app state not initialized,
 * or authentication required.
 */
namespace OblaDor.Maui.Enums;

public enum SetPendingNavigationRouteSuccessReason
{
    NotApplicable,
    AppStateNotInitialized,
    AuthenticationRequired
}

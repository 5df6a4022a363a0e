/*
 * Checks that a user is logged in and a market is selected, then asks app navigation to switch to
 * the chosen tab. If either is missing it throws instead of navigating.
 */
namespace OblaDor.Maui.Services
{
    using Exceptions;

    using Interfaces;

    using Application.Common;
    using Application.Enums;

    public class CustomTabHandler : ICustomTabHandler
    {
        private readonly IAppNavigation _appNavigation;
        private readonly IAppStateManager _appStateManager;

        public CustomTabHandler(IAppNavigation appNavigation, IAppStateManager appStateManager)
        {
            _appNavigation = appNavigation;
            _appStateManager = appStateManager;
        }

        public bool OnTabSelected(TabType tabType)
        {
            // The null-conditional covers a missing app state or user, but NavigationRoute is
            // dereferenced directly once a user exists.
            if (_appStateManager.AppState?.User == null || !_appStateManager.AppState.NavigationRoute.SelectedMarketId.HasValue)
            {
                // This should not happen. But, if it does, sending the user somewhere else isn't enough.
                throw new NavigationException("not logged in or no market selected");
            }

            // Passes null as the second argument, so no extra navigation data goes with the
            // switch.
            _appNavigation.SwitchTabs(tabType, null);
            // Returns false on every path that doesn't throw.
            return false;
        }
    }
}

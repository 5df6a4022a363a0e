/*
 * Exposes the current AppState, takes a user and navigation route through Update, and raises
 * events when the state, selected market, initialization or user changes.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Common;

public interface IAppStateManager
{
    AppState AppState { get; }
    event AppStateChangedEvent? AppStateChanged;
    event SelectedMarketChangedEvent? SelectedMarketChanged;
    event AppStateInitializedEvent? AppStateInitialized;
    event Action<UserChangedEventArgs>? UserChanged;
    void Update(User user, NavigationRoute navigationRoute);
}

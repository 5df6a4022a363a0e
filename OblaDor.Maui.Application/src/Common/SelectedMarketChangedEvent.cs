/*
 * Handler signature for IAppStateManager.SelectedMarketChanged, taking a
 * SelectedMarketChangedEventArgs argument.
 */
namespace OblaDor.Maui.Application.Common;

public delegate void SelectedMarketChangedEvent(SelectedMarketChangedEventArgs e);

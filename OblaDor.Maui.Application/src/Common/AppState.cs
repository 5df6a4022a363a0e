/*
 * Defines an immutable pair of an optional user and a required navigation route, compared by
 * value, plus the delegates and event arguments that carry such a pair when it changes or is first
 * initialized.
 */
using System;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Common;

public delegate void AppStateChangedEvent(AppStateChangedEventArgs args);

public class AppStateChangedEventArgs : EventArgs
{
	public AppState AppState { get; private set; }

	public AppStateChangedEventArgs(AppState appState)
	{
		AppState = appState;
	}
}

public delegate void AppStateInitializedEvent(AppStateInitializedEventArgs args);

public class AppStateInitializedEventArgs : EventArgs
{
	public AppState AppState { get; private set; }

	public AppStateInitializedEventArgs(AppState appState)
	{
		AppState = appState;
	}
}

public class AppState
{
	public User? User { get; }
	public NavigationRoute NavigationRoute { get; }

	public AppState(User? user, NavigationRoute navigationRoute)
	{
		// The route must not be null, but a null user is allowed.
		ArgumentNullException.ThrowIfNull(navigationRoute);

		User = user;
		NavigationRoute = navigationRoute;
	}

	public override bool Equals(object? obj)
	{
		if (obj is not AppState otherAppState)
			return false;

		// A null user equals only another null user, and the route checks below follow the same
		// rule.
		if (User != null && otherAppState.User == null ||
			User == null && otherAppState.User != null)
			return false;

		if (NavigationRoute != null && otherAppState.NavigationRoute == null ||
			NavigationRoute == null && otherAppState.NavigationRoute != null)
			return false;

		// Both parts are compared with their own Equals, so two separate instances built from
		// equal users and routes are equal.
		return (User == null || User.Equals(otherAppState.User)) &&
			   (NavigationRoute == null || NavigationRoute.Equals(otherAppState.NavigationRoute));
	}

	/// <summary>
	/// Adds the two parts' hash codes, and a null part counts as zero.
	/// </summary>
	public override int GetHashCode()
		=> (User == null ? 0 : User.GetHashCode()) +
		   (NavigationRoute == null ? 0 : NavigationRoute.GetHashCode());

	public override string ToString()
		=> $"User: {User} Route: {NavigationRoute}";
}

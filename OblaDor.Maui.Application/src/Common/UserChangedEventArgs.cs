/*
 * Event arguments carrying the new user and the previous user, either of which may be null.
 */
using System;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Common;

public class UserChangedEventArgs : EventArgs
{
	public User? User { get; set; }
	public User? OldUser { get; set; }

	public UserChangedEventArgs(User? user, User? oldUser)
	{
		User = user;
		OldUser = oldUser;
	}
}

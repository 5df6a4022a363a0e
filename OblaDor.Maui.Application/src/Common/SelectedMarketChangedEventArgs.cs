/*
 * Event arguments for a change of selected market, carrying the user and the previous and new
 * market ids; either id may be null, and every property stays settable after construction.
 */
using System;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Common;

public class SelectedMarketChangedEventArgs : EventArgs
{
	public User? User { get; set; }
	public int? OldSelectedMarketId { get; set; }
	public int? NewSelectedMarketId { get; set; }

	public SelectedMarketChangedEventArgs(User? user, int? oldSelectedMarketId, int? newSelectedMarketId)
	{
		User = user;
		OldSelectedMarketId = oldSelectedMarketId;
		NewSelectedMarketId = newSelectedMarketId;
	}
}

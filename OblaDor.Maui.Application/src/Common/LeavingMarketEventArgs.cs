/*
 * Event arguments that identify, by its id, the market being left.
 */
using System;

namespace OblaDor.Maui.Application.Common;

public class LeavingMarketEventArgs : EventArgs
{
	public int MarketId { get; private set; }

	public LeavingMarketEventArgs(int marketId)
	{
		MarketId = marketId;
	}
}

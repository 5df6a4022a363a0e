/*
 * Flattens a ConcurrentMarket into display fields plus the caller's registration flag; the
 * constructor copies everything once through Update.
 */
using OblaDor.Maui.Core.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.Models;

public class ConcurrentMarketCard
{
	DateTimeOffset? fromDate;
	DateTimeOffset? toDate;

	/// <summary>
	/// If there is no period or date, this returns default(DateTimeOffset) instead of null.
	/// </summary>
	public DateTimeOffset FromDate => fromDate ?? default;
	public string[]? Headlines { get; set; }
	public string ChannelName { get; set; }
	public string Season { get; set; }
	public DateTimeOffset ToDate => toDate ?? default;

	public bool IsUserRegistered { get; set; }

	public ConcurrentMarketCard(
		ConcurrentMarket concurrentMarket,
		bool isUserRegistered)
	{
		Update(concurrentMarket, isUserRegistered);
	}

	void Update(
		ConcurrentMarket concurrentMarket,
		bool isUserRegistered)
	{
		// If the market has no period, the null-conditional leaves both dates null.
		fromDate = concurrentMarket.period?.fromDate;
		Headlines = concurrentMarket.categories;
		ChannelName = concurrentMarket.name;
		Season = concurrentMarket.season;
		toDate = concurrentMarket.period?.toDate;
		IsUserRegistered = isUserRegistered;
	}
}

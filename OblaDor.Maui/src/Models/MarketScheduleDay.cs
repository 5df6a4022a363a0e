/*
 * One day cell in a market schedule strip, with a bindable selection state.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.Models
{
	public partial class MarketScheduleDay : ObservableObject
	{
		/// <summary>
		/// Uses the first letter of the English DayOfWeek name, so Tuesday and Thursday both give
		/// 'T'.
		/// </summary>
		public char Initial => Date.DayOfWeek.ToString()[0];

		/// <summary>
		/// Day of month with no leading zero, so the 5th gives "5".
		/// </summary>
		public string Number => Date.Day.ToString();

		public DateTime Date { get; init; }

		public bool Disabled { get; set; }

		[ObservableProperty]
		private bool selected;
    }
}

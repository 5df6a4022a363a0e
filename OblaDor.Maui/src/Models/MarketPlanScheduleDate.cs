/*
 * One entry in a schedule date picker, where a null Date means unscheduled.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.Models
{
	public partial class MarketPlanScheduleDate : ObservableObject
	{
		public DateTime? Date { get; init; }

		public bool Selected { get; set; }

		/// <summary>
		/// Long date in the current culture, or the literal "Unschedule" when Date is null.
		/// </summary>
		public string FormattedDate => Date?.ToLongDateString() ?? "Unschedule";
	}
}

/*
 * Maps a leading character to its position in a list for quick scrolling.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.Models
{
	public partial class QuickScrollItem : ObservableObject
	{
		public char FirstCharacter { get; set; }

		public int Index { get; set; }
	}
}

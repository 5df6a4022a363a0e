/*
 * A text note with an id and a modification time. MarketPlanItem's copy constructor copies each
 * Note into a new object.
 */
namespace OblaDor.Maui.Core.Models
{
	public class Note
	{
		public string? id 						{ get; set; }
		public string? value 					{ get; set; }
		public DateTimeOffset? modifiedOn 		{ get; set; }

		public Note()
		{
		}

		// Copy constructor
        public Note(Note note)
		{
			id 			= note.id;
			value 		= note.value;
			modifiedOn 	= note.modifiedOn;
		}
	}
}

/*
 * A scheduled dateTime and the time it was created. Both are nullable DateTimeOffset values, so
 * the copy constructor gives an independent copy.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Schedule
    {
        public DateTimeOffset? createdOn { get; set; }
        public DateTimeOffset? dateTime  { get; set; }

        public Schedule()
        {
        }

        // Copy constructor
        public Schedule(Schedule period)
        {
            createdOn = period.createdOn;
            dateTime = period.dateTime;
        }
    }
}

/*
 * A date range from fromDate to toDate, with either end nullable. Nothing here checks that
 * fromDate comes before toDate.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Period
    {
        public DateTimeOffset? fromDate { get; set; }
        public DateTimeOffset? toDate   { get; set; }

        public Period()
        {
        }

        // Copy constructor
        public Period(Period period)
        {
            fromDate = period.fromDate;
            toDate = period.toDate;
        }
    }
}

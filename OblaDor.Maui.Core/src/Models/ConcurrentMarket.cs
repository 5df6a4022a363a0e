/*
 * Another market with its categories, name, season and a Period. The copy constructor builds a new
 * Period for the copy but shares the categories array with the source.
 */
namespace OblaDor.Maui.Core.Models
{
    public class ConcurrentMarket
    {
        public string[]?    categories  { get; set; }
        public string?      name        { get; set; }
        public Period?      period      { get; set; }
        public string?      season      { get; set; }

        public ConcurrentMarket()
        {
        }

        // Copy constructor
        public ConcurrentMarket(ConcurrentMarket concurrentMarket)
        {
            categories  = concurrentMarket.categories;
            name        = concurrentMarket.name;
            period      = concurrentMarket.period != null ? new Period(concurrentMarket.period) : null;
            season      = concurrentMarket.season;
        }
    }
}

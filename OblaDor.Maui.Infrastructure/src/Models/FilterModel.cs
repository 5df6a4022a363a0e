/*
 * Describes one named filter: its description, a count, its list of sub-filter values and a link
 * to a parent filter.
 */
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Models

{
    public class FilterModel
    {
        public string FilterName { get; set; }

        public string FilterDescription { get; set; }

        public List<SubFilterModel> FilterValues { get; set; }

        public int FilterCount { get; set; }

        public FilterModel ParentFilter { get; set; }                        
    }
}

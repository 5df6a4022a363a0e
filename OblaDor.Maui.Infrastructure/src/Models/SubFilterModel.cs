/*
 * Describes a filter value that names its parent filter by string and can nest further values of
 * the same type.
 */
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Models
{
    public class SubFilterModel
    {
        public string ParentFilterName { get; set; }

        public string SubFilterName { get; set; }

        public List<SubFilterModel> SubFilterValues { get; set; }

        /// <summary>
        /// Nullable, so it holds three states: true, false or unset.
        /// </summary>
        public bool? IsSelected { get; set; }

        public bool IsExpanded { get; set; }
    }
}

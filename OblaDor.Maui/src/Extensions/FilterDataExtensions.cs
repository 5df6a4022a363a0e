/*
 * Flattens a tree of filter selections, with up to three levels of sub-filters under each filter,
 * into one FilterData per filter name. Each FilterData holds (level 1, level 2, level 3) name
 * tuples, with null for the levels a tuple does not use. ToDataList walks the tree. A ticked entry
 * is added together with all its named descendants through AddAllChildren. An entry whose
 * IsSelected is neither true nor false is descended into, so each child is judged on its own. All
 * additions go through AddFilterData, which groups values by filter name and is the only place
 * that creates FilterData objects. The result is logged before it is returned.
 */
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Exceptions;
using OblaDor.Maui.Helpers;
using OblaDor.Maui.Models;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Extensions
{
    public static class FilterDataExtensions
    {
        public static IList<FilterData> ToDataList(this IList<FilterModel> filterModels, ILogger logger)
        {
            var filterDataDictionary = new Dictionary<string, FilterData>();

            foreach (var filterModel in filterModels)
            {
                // Boolean filters, and non-boolean ones with no value list, stop here. A ticked
                // boolean filter is recorded by name only, which AddFilterData accepts only when
                // the filter type is SingleBoolean and otherwise throws.
                if (filterModel is not { IsBoolean: false, FilterValues: not null })
                {
                    if (filterModel is {IsBoolean: true, IsSelected: true})
                    {
                        AddFilterData(ref filterDataDictionary, filterModel.FilterName, filterModel.FilterType);
                    }
                    continue;
                }

                foreach (var subFilterModelL1 in filterModel.FilterValues)
                {
                    // An entry without a name is skipped together with everything beneath it.
                    if (string.IsNullOrEmpty(subFilterModelL1.SubFilterName))
                        continue;

                    // A ticked entry with no children becomes the tuple (level 1, null, null).
                    if (subFilterModelL1.IsSelected == true && (subFilterModelL1.SubFilterValues == null || !subFilterModelL1.SubFilterValues.Any()))
                    {
                        AddFilterData(ref filterDataDictionary, filterModel.FilterName, filterModel.FilterType, new(subFilterModelL1.SubFilterName!, null, null));

                        continue;
                    }

                    // A ticked parent is added itself, then every named descendant is added,
                    // whether ticked or not.
                    if (subFilterModelL1 is { IsSelected: true, SubFilterValues: not null } && subFilterModelL1.SubFilterValues.Any())
                    {
                        AddFilterData(ref filterDataDictionary, filterModel.FilterName, filterModel.FilterType, new(subFilterModelL1.SubFilterName!, null, null));

                        AddAllChildren(ref filterDataDictionary, filterModel, subFilterModelL1);

                        continue;
                    }

                    // Both IsSelected == true cases continue above, so this branch only runs for a
                    // value that is neither true nor false, and the children are then checked one
                    // by one.
                    if (subFilterModelL1.IsSelected != false && subFilterModelL1.SubFilterValues != null && subFilterModelL1.SubFilterValues.Any())
                    {
                        // For LastTwo filters (categories), a parent whose children are all ticked is also
                        // added on its own, alongside each child added below.
                        if (filterModel.FilterType == FilterType.LastTwo && subFilterModelL1.AreAllChildrenSelected())
                            AddFilterData(ref filterDataDictionary, filterModel.FilterName, filterModel.FilterType, new(subFilterModelL1.SubFilterName!, null, null));

                        foreach (var subFilterModelL2 in subFilterModelL1.SubFilterValues)
                        {
                            if (string.IsNullOrEmpty(subFilterModelL2.SubFilterName))
                                continue;

                            if (subFilterModelL2.IsSelected == true && (subFilterModelL2.SubFilterValues == null || !subFilterModelL2.SubFilterValues.Any()))
                            {
                                AddFilterData(ref filterDataDictionary, filterModel.FilterName, filterModel.FilterType, new(subFilterModelL1.SubFilterName!, subFilterModelL2.SubFilterName!, null));

                                continue;
                            }

                            if (subFilterModelL2 is { IsSelected: true, SubFilterValues: not null } && subFilterModelL2.SubFilterValues.Any())
                            {
                                AddFilterData(ref filterDataDictionary, filterModel.FilterName, filterModel.FilterType, new(subFilterModelL1.SubFilterName!, subFilterModelL2.SubFilterName!, null));

                                AddAllChildren(ref filterDataDictionary, filterModel, subFilterModelL1, subFilterModelL2);

                                continue;
                            }

                            // The same rule applies one level down. Third-level entries count only
                            // when ticked, and nothing below them is read.
                            if (subFilterModelL2.IsSelected != false && subFilterModelL2.SubFilterValues != null && subFilterModelL2.SubFilterValues.Any())
                            {
                                foreach (var subFilterModelL3 in subFilterModelL2.SubFilterValues)
                                {
                                    if (string.IsNullOrEmpty(subFilterModelL3.SubFilterName))
                                        continue;

                                    if (subFilterModelL3.IsSelected == true)
                                    {
                                        AddFilterData(ref filterDataDictionary, filterModel.FilterName, filterModel.FilterType, new(subFilterModelL1.SubFilterName!, subFilterModelL2.SubFilterName!, subFilterModelL3.SubFilterName!));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each FilterData is logged with its name and its value tuples.
            logger.LogToDataListResult($"{nameof(FilterDataExtensions)}.{nameof(ToDataList)} >> Filter Datas: {filterDataDictionary.Values.ToDebugString(fd => "Name: " + fd.Name + " Values: " + fd.Values.ToDebugString(tuple => $"({tuple.Item1}, {tuple.Item2}, {tuple.Item3})"))}");

            return filterDataDictionary.Values.ToList();
        }

        /// <summary>
        /// Adds every named descendant of a ticked entry. Called with level 1 only, it adds (L1,
        /// child, null) for each child. It then recurses once with that child as level 2, which
        /// adds (L1, child, grandchild) and goes no deeper. For example, Shoes &gt; Boots &gt;
        /// Winter gives (Shoes, Boots, null) and then (Shoes, Boots, Winter).
        /// </summary>
        private static void AddAllChildren(ref Dictionary<string, FilterData> filterDataDictionary, FilterModel filterModel, SubFilterModel subFilterModelL1, SubFilterModel? subFilterModelL2 = null)
        {
            var subFilterModelTmp = subFilterModelL2 ?? subFilterModelL1;

            if (subFilterModelTmp.SubFilterValues == null || !subFilterModelTmp.SubFilterValues.Any())
                return;

            foreach (var subFilterModelL3 in subFilterModelTmp.SubFilterValues)
            {
                if (string.IsNullOrEmpty(subFilterModelL3.SubFilterName))
                    continue;

                AddFilterData(ref filterDataDictionary, filterModel.FilterName, filterModel.FilterType, new Tuple<string, string?, string?>(subFilterModelL1.SubFilterName!, subFilterModelL2 != null ? subFilterModelL2.SubFilterName : subFilterModelL3.SubFilterName!, subFilterModelL2 == null ? null : subFilterModelL3.SubFilterName!));

                if (subFilterModelL2 == null)
                {
                    AddAllChildren(ref filterDataDictionary, filterModel, subFilterModelL1, subFilterModelL3);
                }
            }
        }

        /// <summary>
        /// Gets or creates the FilterData for a filter name, so values from every level of one
        /// filter end up in the same object. Each value is appended with no duplicate check.
        /// </summary>
        private static void AddFilterData(ref Dictionary<string, FilterData> filterDataDictionary, string filterName, FilterType filterType, Tuple<string, string?, string?>? filterValue = null)
        {
            if (filterValue == null && filterType != FilterType.SingleBoolean)
            {
                throw new NavigationException("Unexpected null filter value for non-boolean filter.");
            }

            // The entry is created even when no value follows, so a ticked boolean filter appears
            // with no values added.
            if (!filterDataDictionary.TryGetValue(filterName, out FilterData? existingFilterData))
            {
                existingFilterData = new FilterData(filterName, filterType);
                filterDataDictionary.Add(filterName, existingFilterData);
            }

            if (filterValue != null)
            {
                existingFilterData.Values.Add(filterValue);
            }
        }
    }
}

/*
 * Converts filter selections between three forms: query-parameter strings, FilterData lists, and a
 * tree of FilterModel and SubFilterModel nodes with tri-state selection. GetSelectedFilterDatas
 * parses query strings against the market's available FilterData and keeps only values that match.
 * ToSelectionsDictionary turns that result into the name-keyed lookup that ConstructFilterModels
 * uses to mark tree nodes as selected. ToRouteParameters walks the tree back into strings that
 * join names with '>' and separate values with '|', the same form GetSelectedFilterDatas parses.
 * Every map is local to one call, so no state is shared between calls.
 */
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Extensions;
using OblaDor.Maui.Models;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Helpers;

public static class FilterHelper
{
    /// <summary>
    /// Copies each selection's values into a new list keyed by filter name. Dictionary.Add throws
    /// ArgumentException if two selections share a Name. Output from GetSelectedFilterDatas is
    /// keyed by name, so it cannot hold such duplicates.
    /// </summary>
    public static IDictionary<string, IList<Tuple<string, string, string>>> ToSelectionsDictionary(this IEnumerable<FilterData> selections)
    {
        Dictionary<string, IList<Tuple<string, string, string>>> selectionsDictionary = [];
        foreach (FilterData selection in selections)
        {
            List<Tuple<string, string, string>> subValues = [];
            foreach (Tuple<string, string, string> value in selection.Values)
            {
                subValues.Add(value);
            }
            selectionsDictionary.Add(selection.Name, subValues);
        }
        return selectionsDictionary;
    }

    /// <summary>
    /// Builds a tree of up to three levels for each FilterData. Item1 gives a top-level node, the
    /// (Item1, Item2) pair gives a middle node, and Item3 gives a leaf. The selections argument is
    /// optional; when it is null, no value node is selected.
    /// </summary>
    public static BetterObservableCollection<FilterModel> ConstructFilterModels(IEnumerable<FilterData> filterDatas, IDictionary<string, IList<Tuple<string, string, string>>> selections = null)
    {
        Dictionary<string, SubFilterModel> subFilterModelMap = [];
        Dictionary<Tuple<string, string>, SubFilterModel> subSubFilterModelMap = [];
        List<SubFilterModel> subSubSubFilterModelList = [];
        List<FilterModel> filterModels = [];
        foreach (FilterData filterData in filterDatas)
        {
            FilterModel filterModel = new()
            {
                FilterType = filterData.FilterType,
                FilterName = filterData.Name,
                FilterDescription = GetFriendlyDescription(filterData.Name)
            };
            // The maps are declared outside the loop and reused, so they must be cleared here.
            // Otherwise nodes from the previous filter would be attached to this one.
            subFilterModelMap.Clear();
            subSubFilterModelMap.Clear();
            subSubSubFilterModelList.Clear();

            if (filterData.FilterType == FilterType.SingleBoolean)
            {
                // A boolean filter has no values. It counts as selected whenever its name is a key
                // in selections, whatever list that key maps to.
                filterModel.IsSelected = selections is not null && selections.ContainsKey(filterData.Name);
            }
            else
            {
                foreach (Tuple<string, string, string> value in filterData.Values)
                {
                    // Convert values to models
                    if (!subFilterModelMap.TryGetValue(value.Item1, out SubFilterModel subFilterModel))
                    {
                        // Top-level nodes are shared by Item1, so ("a","x",…) and ("a","y",…) both
                        // hang under one "a" node.
                        subFilterModel = new()
                        {
                            SubFilterName = value.Item1,
                        };
                        subFilterModelMap.Add(value.Item1, subFilterModel);
                    }

                    if (value.Item2 is not null)
                    {
                        // Create tuple pair of (Item1, Item2)
                        Tuple<string, string> tupleKey = new(value.Item1, value.Item2);
                        // Tuple equality is structural, so a second value with the same (Item1,
                        // Item2) pair finds the middle node created for the first one.
                        if (!subSubFilterModelMap.TryGetValue(tupleKey, out SubFilterModel subSubFilterModel))
                        {
                            // Create missing model
                            subSubFilterModel = new()
                            {
                                Parent = subFilterModel,
                                ParentFilterName = value.Item1,
                                SubFilterName = value.Item2,
                            };
                            subSubFilterModelMap.Add(tupleKey, subSubFilterModel);
                        }

                        if (value.Item3 is not null)
                        {
                            // Create child model
                            SubFilterModel subSubSubFilterModel = new()
                            {
                                Parent = subSubFilterModel,
                                ParentFilterName = value.Item2,
                                SubFilterName = value.Item3,
                                IsSelected = IsSelected(selections, filterData.Name, value),
                            };
                            // Leaves are not deduplicated, so a repeated three-part value produces
                            // two leaves.
                            subSubSubFilterModelList.Add(subSubSubFilterModel);
                        }
                        else
                        {
                            // This sets the middle node's own state from a two-part value. The
                            // roll-up below overwrites it if the node also has leaves.
                            subSubFilterModel.IsSelected = IsSelected(selections, filterData.Name, value);
                        }
                    }
                    else
                    {
                        // A one-part value is a leaf at the top level. It keeps this state
                        // unless children are found for it further down.
                        subFilterModel.IsSelected = IsSelected(selections, filterData.Name, value);
                    }
                }
            }

            foreach (SubFilterModel subSubFilterModel in subSubFilterModelMap.Values)
            {
                // The parent state is derived from its children: a tri-state that is true when all
                // children are selected, false when none are, and null when only some are or any
                // child is itself null. For example, two of three children selected gives null.
                // Children are matched by their parent model, so two groups with the same Item2
                // under different Item1 values keep their own children.
                subSubFilterModel.SubFilterValues = [.. subSubSubFilterModelList.Where(sfm => ReferenceEquals(sfm.Parent, subSubFilterModel))];
                // Worked cases for this roll-up: children [true, true] give true, [false, false]
                // give false, and [true, false] fall through to default(bool?), which is null. A
                // node with no children keeps its own state.
                subSubFilterModel.IsSelected = !subSubFilterModel.SubFilterValues.Any() ? subSubFilterModel.IsSelected
                    : subSubFilterModel.SubFilterValues.Any(s => s.IsSelected is null) ? null
                    : subSubFilterModel.SubFilterValues.All(s => s.IsSelected == true) ? true
                    : !subSubFilterModel.SubFilterValues.Any(s => s.IsSelected == true) ? false
                    : default(bool?);
            }
            foreach (SubFilterModel subFilterModel in subFilterModelMap.Values)
            {
                // Middle nodes are matched by the ParentFilterName string. This is safe because
                // top-level names are unique Item1 keys within this filter's map.
                subFilterModel.SubFilterValues = [.. subSubFilterModelMap.Values.Where(sfm => sfm.ParentFilterName == subFilterModel.SubFilterName)];
                // The value filters (FirstTwo, LastTwo) roll their children's states up to the
                // top level; any other type leaves the top-level item as null.
                if (filterData.FilterType is FilterType.FirstTwo or FilterType.LastTwo)
                {
                    // This uses the same rule one level up. For example, one middle child true and
                    // one null makes the top-level node null.
                    subFilterModel.IsSelected = !subFilterModel.SubFilterValues.Any() ? subFilterModel.IsSelected
                        : subFilterModel.SubFilterValues.Any(s => s.IsSelected is null) ? null
                        : subFilterModel.SubFilterValues.All(s => s.IsSelected == true) ? true
                        : !subFilterModel.SubFilterValues.Any(s => s.IsSelected == true) ? false
                        : default(bool?);
                }
                else
                {
                    subFilterModel.IsSelected = null;
                }
            }

            filterModel.FilterValues = new BetterObservableCollection<SubFilterModel>(subFilterModelMap.Values);
            filterModels.Add(filterModel);
        }
        return new BetterObservableCollection<FilterModel>(filterModels);
    }

    /// <summary>
    /// Item1 is compared with ==, while Item2 and Item3 use object.Equals, so two null parts match
    /// each other. An unknown filter name or null selections gives false. SingleOrDefault throws
    /// InvalidOperationException if the list holds the same tuple twice; GetSelectedFilterDatas
    /// prevents this with its Contains check.
    /// </summary>
    private static bool IsSelected(IDictionary<string, IList<Tuple<string, string, string>>> selections, string filterName, Tuple<string, string, string> tupleValue)
    {
        ArgumentNullException.ThrowIfNull(filterName, nameof(filterName));
        ArgumentNullException.ThrowIfNull(tupleValue, nameof(tupleValue));

        if (selections is null || !selections.ContainsKey(filterName))
        {
            return false;
        }

        return selections[filterName].SingleOrDefault(tuple => tuple.Item1 == tupleValue.Item1
            && Equals(tuple.Item2, tupleValue.Item2)
            && Equals(tuple.Item3, tupleValue.Item3)) is not null;
    }

    /// <summary>
    /// Maps known filter names to fixed description text. Any other name gets the empty string.
    /// </summary>
    private static string GetFriendlyDescription(string displayName)
    {
        return displayName switch
        {
            "Product Categories" => "Source Exhibitors From Your Product Categories",
            "Locations" => "Filter By Showroom & Booth Locations",
            "Style" => "Explore Exhibitors By Their Product Styles",
            "Price Point" => "Shop Within Your Range Of Price Points",
            "Product Attributes" => "Filter By Manufacturing And Sourcing Details",
            "Showroom Details" => "Showroom Features & Ways Of Doing Business",
            "New To Market" => "Exhibitors That Are New To Market",
            "Show Specials" => "Showrooms Offering Specials For Market",
            _ => ""
        };
    }

    /// <summary>
    /// Get selected <see cref="FilterData"/> based on the query parameters.
    /// When an invalid query parameter is provided it is silently ignored.
    /// </summary>
    /// <param name="filterDatasForMarket">Markets and it's associated show available filters</param>
    /// <param name="selections">Key value pairs from query parameters (e.g. ?locations=mplx>Northeast Mart|mplx>Las Vegas Market>Western Market,cures>Seattle>Central Mart>Lighting>Base Lighting where 'locations' is a key and a string it's value)</param>
    /// <returns>A sequence of `FilterData` pertaining to only the valid query parameters provided</returns>
    public static IEnumerable<FilterData> GetSelectedFilterDatas(IEnumerable<FilterData> filterDatasForMarket, IDictionary<string, object> selections, ILogger logger)
    {
        // Keyed by filter name, so values from several '|' parts of one parameter accumulate into
        // a single FilterData.
        Dictionary<string, FilterData> selectedFilterDataMap = [];
            
        foreach (string queryKey in selections.Keys)
        {
            // The name comparison is case-sensitive. A key that matches no filter is skipped
            // without being logged, unlike an invalid value.
            FilterData queryKeyFilterData = filterDatasForMarket.FirstOrDefault(fd => fd.Name == queryKey);
            if (queryKeyFilterData is not null)
            {
                // After this guard we can always trust our queryParameters have valid keys for the filtersForMarket
                if (selections[queryKey] is string queryParameterValue)
                {
                    if (queryKeyFilterData.FilterType == FilterType.SingleBoolean)
                    {
                        // Only add booleans that are `true`
                        if (queryParameterValue.ToLower() == bool.TrueString.ToLower() && !selectedFilterDataMap.ContainsKey(queryKeyFilterData.Name))
                        {
                            FilterData noValueFilterData = new(queryKeyFilterData.Name, queryKeyFilterData.FilterType);
                            selectedFilterDataMap.Add(noValueFilterData.Name, noValueFilterData);
                        }
                    }
                    else
                    {
                        // A trailing or doubled '|' yields empty parts, such as "a|" giving ["a",
                        // ""]. Those empty parts are skipped below.
                        string[] rawSubValuesArray = queryParameterValue.Split('|');
                        if (rawSubValuesArray is not null && rawSubValuesArray.Length > 0)
                        {
                            // Each part is split on '>' and matched as a prefix. One part matches
                            // every value with that Item1; for example, "mplx" selects all values
                            // under mplx. Two parts match every value with that Item1 and Item2,
                            // and three parts match one exact value. A part with more than three
                            // segments matches nothing and is logged.
                            foreach (string subValueString in rawSubValuesArray)
                            {
                                // After this check we can always trust we have string values to check for a match with a filtersForMarket value
                                if (!string.IsNullOrEmpty(subValueString))
                                {
                                    // Example: "mplx>Northeast Mart>IMMEDIATE|las>Western Market>Suite Block>LRG seating"
                                    string[] subValues = subValueString.Split('>');

                                    // Check for all valid values in the `filterValue`
                                    IEnumerable<Tuple<string, string, string>> validValues = queryKeyFilterData.Values.Where(v =>
                                        (subValues.Length == 1 && v.Item1 == subValues[0])
                                        || (subValues.Length == 2 && v.Item1 == subValues[0] && Equals(v.Item2, subValues[1]))
                                        || (subValues.Length == 3 && v.Item1 == subValues[0] && Equals(v.Item2, subValues[1]) && Equals(v.Item3, subValues[2])));

                                    // Log invalid parameters
                                    if (!validValues.Any())
                                    {
                                        // Only this part is dropped; the other parts of the same
                                        // parameter are still processed.
                                        logger?.LogInvalidFilterValueInQueryParameter(subValueString, queryKey);
                                    }
                                    else
                                    {
                                        // Add value if there is at least one valid match for this `queryKeyFilterData`
                                        if (!selectedFilterDataMap.TryGetValue(queryKeyFilterData.Name, out FilterData selectedFilterData))
                                        {
                                            // The selected FilterData is created only once a part
                                            // matches. A parameter whose parts are all invalid
                                            // therefore adds nothing.
                                            selectedFilterData = new(queryKeyFilterData.Name, queryKeyFilterData.FilterType);
                                            selectedFilterDataMap.Add(selectedFilterData.Name, selectedFilterData);
                                        }

                                        foreach (Tuple<string, string, string> validValue in validValues)
                                        {
                                            // Tuple equality is structural, so overlapping parts
                                            // such as "mplx" and "mplx>Northeast Mart" add each
                                            // value only once.
                                            if (!selectedFilterData.Values.Contains(validValue))
                                            {
                                                selectedFilterData.Values.Add(validValue);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Logs the final selection as one string, listing each filter name with its value tuples.
        logger.LogGetSelectedFilterDatasResult("GetSelectedFilterDatas >> Selected Filter Datas: "
            + selectedFilterDataMap.Values.ToDebugString(fd => "Name: " + fd.Name + " Values: " + fd.Values.ToDebugString(tuple => $"({tuple.Item1}, {tuple.Item2}, {tuple.Item3})")));
        return selectedFilterDataMap.Values.AsEnumerable();
    }

    /// <summary>
    /// Starts from a copy of appendages. Both this constructor and the Add for boolean filters
    /// throw ArgumentException when a key repeats, including a filter name already present in
    /// appendages. A selected boolean filter is written as "true", which the lowercase check in
    /// GetSelectedFilterDatas accepts.
    /// </summary>
    public static IDictionary<string, object> ToRouteParameters(this IEnumerable<FilterModel> filterModels, IEnumerable<KeyValuePair<string, object>> appendages)
    {
        Dictionary<string, object> routeParameters = new(appendages);

        if (filterModels is not null)
        {
            foreach (FilterModel filterModel in filterModels)
            {
                // Check if filter is a boolean, if it is add it to the route parameters if selected
                if (filterModel.IsBoolean)
                {
                    if (filterModel.IsSelected)
                    {
                        routeParameters.Add(filterModel.FilterName, "true");
                    }
                }
                else if (filterModel.FilterValues is not null && !string.IsNullOrEmpty(filterModel.FilterName))
                {
                    foreach (SubFilterModel subFilterModel in filterModel.FilterValues)
                    {
                        // Each top-level node starts a path of length one.
                        AddSelectedChildren(ref routeParameters, filterModel.FilterName, subFilterModel);
                    }
                }
            }
        }
        return routeParameters;
    }

    // Example: "mplx>Northeast Mart>IMMEDIATE|las>Western Market>Suite Block>LRG seating"
    private static void AddSelectedChildren(ref Dictionary<string, object> routeParameters, string filterName, params IEnumerable<SubFilterModel> subFilterModels)
    {
        // subFilterModels is the path from the top-level node down to the node being visited,
        // which is the last element. Joining the path's names with '>' gives the route value.
        SubFilterModel currentSubFilterModel = subFilterModels.Last();
        if (!string.IsNullOrEmpty(currentSubFilterModel.SubFilterName))
        {
            // A node that is false is pruned along with its whole subtree. Nodes that are true or
            // null (partly selected) go on.
            if (currentSubFilterModel.IsSelected != false)
            {
                // If every leaf below this node is selected, the path is written once and the
                // children are not visited. A fully selected middle node therefore yields
                // "mplx>Northeast Mart" instead of one entry per leaf, and parsing that string
                // matches all those leaves again.
                if (AreAllChildrenSelected(currentSubFilterModel))
                {
                    AddRouteParameterValue(ref routeParameters, filterName, subFilterModels.Select(sfm => sfm.SubFilterName));
                }
                else
                {
                    // A true node whose subtree is not fully selected writes its own path and then
                    // descends. A null node only descends.
                    if (currentSubFilterModel.IsSelected == true)
                    {
                        AddRouteParameterValue(ref routeParameters, filterName, subFilterModels.Select(sfm => sfm.SubFilterName));
                    }

                    if (currentSubFilterModel.SubFilterValues is not null)
                    {
                        foreach (SubFilterModel childSubFilterModel in currentSubFilterModel.SubFilterValues)
                        {
                            AddSelectedChildren(ref routeParameters, filterName, subFilterModels.Append(childSubFilterModel));
                        }
                    }
                }
            }
        }
    }

    private static void AddRouteParameterValue(ref Dictionary<string, object> routeParameters, string key, params IEnumerable<string> subFilterNames)
    {
        // Example: the names ["mplx", "Northeast Mart", "A"] give "mplx>Northeast Mart>A". If the
        // key already holds "mplx>B", the result is "mplx>B|mplx>Northeast Mart>A".
        string value = string.Join('>', subFilterNames);

        if (routeParameters.TryGetValue(key, out object existingValue))
        {
            routeParameters[key] = $"{existingValue}|{value}";
        }
        else
        {
            routeParameters.Add(key, value);
        }
    }

    /// <summary>
    /// A node without children counts only when IsSelected is true, so null counts as not selected.
    /// A node with children ignores its own state and requires every node below it to pass. For
    /// example, a middle node that is false with two true leaves returns true.
    /// </summary>
    public static bool AreAllChildrenSelected(this SubFilterModel model)
    {
        if (model.SubFilterValues is null || model.SubFilterValues.Count == 0)
        {
            return model.IsSelected ?? false;
        }
        return model.SubFilterValues.All(child => AreAllChildrenSelected(child));
    }
}

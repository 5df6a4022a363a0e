/*
 * Holds a selectable filter whose values form a tree of sub-filters with three-state selection.
 * FilterModel hooks PropertyChanged on every node when FilterValues is assigned, and sets each
 * node's Parent as it walks. A change to any node's IsSelected raises FilterCount and recomputes
 * that node's parent, and the parent's own change then climbs further up. SubFilterModel pushes a
 * true or false choice down to its children, while a null choice stays on the node, so the two
 * directions meet without looping.
 */
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace OblaDor.Maui.Models
{
    public partial class FilterModel : ObservableObject
    {
        public string FilterName { get; set; } = string.Empty;
        public string FilterDescription { get; set; } = string.Empty;
        public FilterType FilterType { get; set; }

        public bool IsBoolean => this.FilterType == FilterType.SingleBoolean;

        [ObservableProperty]
        private bool _isSelected;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FilterCount))]
        private ObservableCollection<SubFilterModel>? _filterValues;

        /// <summary>
        /// Counts every node in the tree whose IsSelected is true, parents included: a parent with
        /// two selected children, and so itself true, gives 3; null counts as 0.
        /// </summary>
        public int FilterCount
        {
            get
            {
                var items = FilterValues;
                return items == null ? 0 : items.Sum(CountSelectedRecursive);
            }
        }

        /// <summary>
        /// Detaches handlers from the old tree before attaching them to the new one, so a replaced
        /// tree no longer updates this filter.
        /// </summary>
        partial void OnFilterValuesChanged(ObservableCollection<SubFilterModel>? oldValue,
                                           ObservableCollection<SubFilterModel>? newValue)
        {
            if (oldValue is not null)
            {
                foreach (var item in oldValue) UnsubscribeRecursive(item);
            }
            if (newValue is not null)
            {
                foreach (var item in newValue) SubscribeRecursive(item, null);
            }
            OnPropertyChanged(nameof(FilterCount));
        }

        /// <summary>
        /// Top-level values get a null Parent, so an upward selection walk stops at the root of the
        /// tree.
        /// </summary>
        private void SubscribeRecursive(SubFilterModel model, SubFilterModel? parent)
        {
            model.PropertyChanged += SubFilterPropertyChanged;
            model.Parent = parent;
            if (model.SubFilterValues == null) return;
            foreach (var child in model.SubFilterValues) SubscribeRecursive(child, model);
        }

        private void UnsubscribeRecursive(SubFilterModel model)
        {
            model.PropertyChanged -= SubFilterPropertyChanged;
            if (model.SubFilterValues == null) return;
            foreach (var child in model.SubFilterValues) UnsubscribeRecursive(child);
        }

        /// <summary>
        /// Only IsSelected changes matter; other changes from the tree, such as IsExpanded, are
        /// ignored.
        /// </summary>
        private void SubFilterPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(SubFilterModel.IsSelected)) return;
            if (sender is not SubFilterModel model) return;
            OnPropertyChanged(nameof(FilterCount));
            UpdateParentSelection(model.Parent);
        }

        /// <summary>
        /// A parent becomes true or false when all its children agree, and null when they differ. A
        /// parent with no children is left unchanged.
        /// </summary>
        private void UpdateParentSelection(SubFilterModel? parent)
        {
            if (parent is null
                || parent.SubFilterValues is null
                || parent.SubFilterValues.Count == 0)
            {
                return;
            }

            var distinctChildValues = parent.SubFilterValues
                .Select(c => c.IsSelected)
                .Distinct()
                .ToList();

            // Distinct over bool? values: all true gives [true], all false gives [false], and any
            // mix, including a null child, gives two or more values and so null. The generated
            // setter raises PropertyChanged only on a real change, which ends the upward walk.
            parent.IsSelected = distinctChildValues.Count == 1 ? distinctChildValues[0] : null;
        }

        private static int CountSelectedRecursive(SubFilterModel model)
        {
            if (model.SubFilterValues is null || model.SubFilterValues.Count == 0)
            {
                return model.IsSelected == true ? 1 : 0;
            }

            // A branch node counts itself before adding its children's counts.
            var count = model.IsSelected == true ? 1 : 0;
            foreach (var child in model.SubFilterValues)
            {
                count += CountSelectedRecursive(child);
            }
            return count;
        }
    }

    public partial class SubFilterModel : ObservableObject, IEquatable<SubFilterModel>
    {
        [ObservableProperty]
        private string _parentFilterName = string.Empty;

        [ObservableProperty]
        private string _subFilterName = string.Empty;

        [ObservableProperty]
        private IList<SubFilterModel>? _subFilterValues;

        [ObservableProperty]
        private bool? _isSelected;

        [ObservableProperty]
        private bool _isExpanded;

        /// <summary>
        /// Set by FilterModel while subscribing; null for top-level values and for nodes it never
        /// walked.
        /// </summary>
        public SubFilterModel? Parent { get; set; }

        /// <summary>
        /// Equality and hash use only SubFilterName and ParentFilterName with ordinal comparison;
        /// selection, expansion, children and Parent are ignored, so two nodes with the same names
        /// match.
        /// </summary>
        public override bool Equals(object? obj) => Equals(obj as SubFilterModel);
        public override int GetHashCode() => HashCode.Combine(SubFilterName, ParentFilterName);

        public bool Equals(SubFilterModel? other)
        {
            if (other is null) return false;
            return string.Equals(other.SubFilterName, SubFilterName) &&
                   string.Equals(other.ParentFilterName, ParentFilterName);
        }

        /// <summary>
        /// A null value, such as one computed from mixed children, is not pushed down, which keeps
        /// the children's own mix; true or false is copied to every direct child, and their own
        /// change handlers carry it further down.
        /// </summary>
        partial void OnIsSelectedChanged(bool? oldValue, bool? newValue)
        {
            if (!newValue.HasValue) return;
            if (_subFilterValues == null || _subFilterValues.Count == 0) return;
            foreach (var item in _subFilterValues)
            {
                item.IsSelected = newValue;
            }
        }
    }
}

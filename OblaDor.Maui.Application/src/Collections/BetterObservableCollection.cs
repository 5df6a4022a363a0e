/*
 * An ObservableCollection that can replace its entire contents while raising a single Reset
 * notification instead of one event per item.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace OblaDor.Maui.Application.Collections;

public class BetterObservableCollection<T> : ObservableCollection<T>
{
    public BetterObservableCollection() : base() { }

    public BetterObservableCollection(IEnumerable<T> collection) : base(collection) { }

    public virtual void SetRange(IEnumerable<T> items)
    {
        using (BlockReentrancy())
        {
            // Changes the inner Items list directly, so no per-item CollectionChanged events fire;
            // an empty input leaves the collection empty.
            Items.Clear();
            foreach (var item in items)
            {
                Items.Add(item);
            }
        }
        // Count, indexer and Reset notifications are raised only after the loop, so listeners see
        // the finished contents at once.
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}

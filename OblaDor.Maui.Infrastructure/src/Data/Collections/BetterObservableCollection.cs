/*
 * An ObservableCollection that adds or replaces many items while raising a single Reset
 * notification instead of one event per item.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace OblaDor.Maui.Infrastructure.Data.Collections
{
    public class BetterObservableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                // Writing to Items skips the per-item events that Add would raise.
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        
        public void SetRange(IEnumerable<T> items)
        {
            // Clearing Items raises no event of its own; the Reset raised by AddRange covers both
            // steps.
            Items.Clear();
            AddRange(items);
        }
    }
}

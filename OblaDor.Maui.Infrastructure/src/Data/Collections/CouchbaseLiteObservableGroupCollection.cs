/*
 * Groups the models of a CouchbaseLiteObservableCollection into a bindable list of groups. Each
 * CouchbaseLiteObservableCollectionChanged event clears the groups and rebuilds them from all the
 * new items. An item joins the most recent existing group that accepts it; otherwise the getGroup
 * factory creates a new group for it. The rebuilt groups are published with a single Reset.
 * Dispose and Unsubscribe are forwarded to the model collection.
 */
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace OblaDor.Maui.Infrastructure.Data.Collections
{
    public class CouchbaseLiteObservableGroupCollection<TDataEntity, TModel, TGroupedList> : ObservableCollection<TGroupedList>, IObservableDisposableCollection<TGroupedList> 
        where TModel : class, IGroupable 
        where TGroupedList : class, IGroupedList<TModel>
    {
        private readonly CouchbaseLiteObservableCollection<TDataEntity, TModel> _modelCollection;
        private readonly Func<TModel, TGroupedList> _getGroup;

        public CouchbaseLiteObservableGroupCollection(CouchbaseLiteObservableCollection<TDataEntity, TModel> modelCollection, Func<TModel, TGroupedList> getGroup)
        {
            ArgumentNullException.ThrowIfNull(modelCollection);

            _modelCollection = modelCollection;
            _getGroup = getGroup;

            _modelCollection.CouchbaseLiteObservableCollectionChanged += OnModelCollectionChanged;
        }

        public void AddRange(IEnumerable<TGroupedList> items)
        {
            foreach (TGroupedList item in items)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnModelCollectionChanged(object? sender, Events.NotifyCouchbaseLiteObservableCollectionChangedEventArgs<TModel> e)
        {
            // Items is cleared before NewItems is checked, so a null NewItems leaves this
            // collection empty without raising any event.
            Items.Clear();
            var groupedObjectCollection = new List<TGroupedList>();

            bool added = false;

            // This will populate the grouped object collection.

            if (e.NewItems is not null)
            {
                foreach (TModel newGroupableObject in e.NewItems)
                {
                    added = false;

                    // Searches from the newest group backwards. For example, group hash codes A,
                    // A, B, A produce two groups, [A, A, A] and [B], because the last A skips B
                    // and joins the first group.
                    for (int i = groupedObjectCollection.Count - 1; i >= 0; i--)
                    {
                        if (groupedObjectCollection[i].CanAddAsMember(newGroupableObject))
                        {
                            groupedObjectCollection[i].AddMember(newGroupableObject);

                            added = true;
                            break;
                        }
                    }

                    if (!added)
                    {
                        // With BaseGroupedList, AddMember throws if the factory returns a group
                        // whose group hash code differs from the item's.
                        var newlyAdded = _getGroup(newGroupableObject);
                        newlyAdded.AddMember(newGroupableObject);

                        groupedObjectCollection.Add(newlyAdded);
                    }
                }

                AddRange(groupedObjectCollection);
            }
        }

        public void Dispose()
        {
            // Disposing the groups also disposes the model collection and its query results.
            _modelCollection.Dispose();
        }

        public void Unsubscribe() => _modelCollection.Unsubscribe();
    }
}

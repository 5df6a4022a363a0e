using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace OblaDor.Maui.Application.Interfaces.Collections;

/// <summary>
/// A live list that raises change notices; Unsubscribe stops updates without disposing.
/// </summary>
public interface IObservableDisposableCollection
    : INotifyCollectionChanged, INotifyPropertyChanged, IList, IDisposable
{
    void Unsubscribe();
}

/// <summary>
/// The typed view of a live list.
/// </summary>
public interface IObservableDisposableCollection<out T> : IObservableDisposableCollection, IEnumerable<T>
{
}

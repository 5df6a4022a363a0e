/*
 * Event data carrying one item list, set once by the constructor and exposed read-only.
 */
using System;
using System.Collections.Generic;

namespace OblaDor.Maui.Infrastructure.Data.Events;

public class NotifyCbLiteObservableCollectionChangedEventArgs<T>(IList<T> newItems) : EventArgs
{
    public IList<T> NewItems { get; } = newItems;
}

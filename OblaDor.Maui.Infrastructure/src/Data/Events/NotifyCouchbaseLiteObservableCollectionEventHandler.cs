/*
 * Generic handler signature pairing a sender with
 * NotifyCouchbaseLiteObservableCollectionChangedEventArgs<T>.
 */
using OblaDor.Maui.Application.Events;

namespace OblaDor.Maui.Infrastructure.Data.Events;

public delegate void NotifyCouchbaseLiteObservableCollectionChangedEventHandler<T>(object sender, 
    NotifyCouchbaseLiteObservableCollectionChangedEventArgs<T> e);

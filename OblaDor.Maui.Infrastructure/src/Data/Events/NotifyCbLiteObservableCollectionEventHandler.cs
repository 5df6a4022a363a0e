/*
 * Handler signature for CbLiteObservableCollection's CbLiteObservableCollectionChanged event.
 */
using OblaDor.Maui.Application.Events;

namespace OblaDor.Maui.Infrastructure.Data.Events;

public delegate void NotifyCbLiteObservableCollectionChangedEventHandler<T>(object sender, 
	NotifyCbLiteObservableCollectionChangedEventArgs<T> e);

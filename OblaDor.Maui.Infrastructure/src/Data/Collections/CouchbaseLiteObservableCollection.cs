/*
 * Keeps a bindable list of models in step with a live Couchbase Lite query. The constructor
 * subscribes to the results, and each change is turned into models by the supplied parser, which
 * also gets a running index. An optional trailing item is appended when there are results, and the
 * list is then replaced on the main thread. Each replacement raises Reset and then a
 * CouchbaseLiteObservableCollectionChanged event carrying the items, which grouped collections
 * listen to. Query errors go to the supplied error handler. Unsubscribe and Dispose both drop the
 * subscription, and Dispose also disposes the results.
 */
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Infrastructure.Data.Events;
using OblaDor.Maui.Infrastructure.Logging;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Collections;
using Extensions.CouchbaseLite.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace OblaDor.Maui.Infrastructure.Data.Collections
{
    public class CouchbaseLiteObservableCollection<TDataEntity, TModel> : BetterObservableCollection<TModel>, IObservableDisposableCollection<TModel> where TModel : class
    {
        /// <summary>
        /// Set to null by Unsubscribe or Dispose; DisposeSubscription allows for that, so calling
        /// either one more than once does nothing more.
        /// </summary>
        private IDisposable _subscription;
        private readonly EventHandler<Exception> _errorHandler;
        /// <summary>
        /// Added after the parsed items, and only when the query returned at least one row.
        /// </summary>
        private readonly TModel _itemToAppend;
        private readonly ILogger? _logger;
        private readonly CouchbaseLiteCollection<TDataEntity> _results;
        private readonly Func<TDataEntity, int, TModel> _parser;
        private readonly SemaphoreSlim _semaphore;

        public event NotifyCouchbaseLiteObservableCollectionChangedEventHandler<TModel>? CouchbaseLiteObservableCollectionChanged;

        public CouchbaseLiteObservableCollection(ILogger? logger, CouchbaseLiteCollection<TDataEntity> results, Func<TDataEntity, int, TModel> parser, EventHandler<Exception> errorHandler, TModel? itemToAppend = null) 
        {
            _logger = logger;
            _results = results;
            _parser = parser;
            _errorHandler = errorHandler;
            _itemToAppend = itemToAppend;
            _semaphore = new SemaphoreSlim(1, 1);

            _subscription = _results.SubscribeForNotifications(OnQueryResultChanged, OnQueryResultError);
        }

        /// <summary>
        /// Declared without override, so it hides the base AddRange: a call through a
        /// BetterObservableCollection reference runs the base version and raises no
        /// CouchbaseLiteObservableCollectionChanged.
        /// </summary>
        public void AddRange(IEnumerable<TModel> items)
        {
            foreach (TModel item in items)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            // Passes Items so that listeners can rebuild from the complete new list rather than
            // from a delta.
            OnCouchbaseLiteObservableCollectionChanged(new NotifyCouchbaseLiteObservableCollectionChangedEventArgs<TModel>(Items));
        }

        private void OnCouchbaseLiteObservableCollectionChanged(NotifyCouchbaseLiteObservableCollectionChangedEventArgs<TModel> e)
        {
            CouchbaseLiteObservableCollectionChanged?.Invoke(this, e);
        }

        private void OnQueryResultChanged(object sender, IEnumerable<TDataEntity> lastestResults)
        {
            // Serializes rebuilds so the main thread receives them in the order they were made.
            _semaphore.Wait();

            try
            {
                var itemsList = new List<TModel>();

                // Stays true when the query yields nothing, so an empty result gives an empty list
                // with no appended item.
                bool noResults = true;
                int listItemNum = 0;

                foreach (TDataEntity result in lastestResults)
                {
                    // The index counts from 0 in result order; for example, the third row gets 2.
                    TModel item = _parser(result, listItemNum++);
                    itemsList.Add(item);

                    noResults = false;
                }

                if (!noResults && _itemToAppend is not null)
                {
                    itemsList.Add(_itemToAppend);
                }

                // The items are bound to views, so they are replaced on the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Clear on Items raises no event; the Reset raised by AddRange announces the
                    // whole replacement.
                    Items.Clear();
                    AddRange(itemsList);
                });
            }
            finally
            {
                // Released as soon as the rebuild is queued, not when the main thread runs it.
                _semaphore.Release();
            }
        }

        public void Dispose()
        {
            _logger?.LogDisposing(this);

            DisposeSubscription();
            // Unlike Unsubscribe, which only stops updates, Dispose also releases the underlying
            // results.
            _results.Dispose();

            _logger?.LogDisposed(this);
        }

        private void OnQueryResultError(object sender, Exception exc)
        {
            _errorHandler(this, exc);
        }

        private void DisposeSubscription()
        {
            _subscription?.Dispose();
            _subscription = null;
        }

        public void Unsubscribe()
        {
            DisposeSubscription();
        }
    }
}

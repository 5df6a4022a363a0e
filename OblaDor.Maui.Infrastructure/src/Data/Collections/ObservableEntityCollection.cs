/*
 * Mirrors an EntityCollection's live query into an ObservableCollection of converted items. The
 * constructor subscribes, each change replaces all items on the main thread, and query errors go
 * to the error handler when one is set. Dispose removes the subscription and disposes the results.
 */
using OblaDor.Maui.Core.Models;
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;

namespace OblaDor.Maui.Infrastructure.Data.Collections
{
    public class ObservableEntityCollection<TEntity, T> : ObservableCollection<T> where TEntity : Entity
    {
        private readonly IDisposable _subscription;
        private readonly EventHandler<Exception> _errorHandler;
        private readonly EntityCollection<TEntity> _results;
        private readonly Func<TEntity, T> parser;

        public ObservableEntityCollection(EntityCollection<TEntity> results, Func<TEntity, T> parser, EventHandler<Exception> errorHandler)
        {
            _results = results;
            this.parser = parser;
            _errorHandler = errorHandler;

            _subscription = _results.SubscribeForNotifications(OnQueryResultChanged, OnQueryResultError);
        }

        private void OnQueryResultChanged(object sender, IEnumerable<TEntity> lastestResults)
        {
            // Clear plus per-item Add raises one event per item, unlike the Reset-based AddRange
            // classes. The items are bound to views, so they are replaced on the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Clear();

                // When lastestResults is deferred, as the Select in EntityCollection is, entities
                // are parsed here on the main thread after the listener's handler has already
                // returned.
                foreach (TEntity result in lastestResults)
                {
                    T item = parser(result);
                    Add(item);
                }
            });
        }

        public void Dispose()
        {
            _subscription.Dispose();
            _results.Dispose();
        }

        private void OnQueryResultError(object sender, Exception exc)
        {
            // A null error handler is tolerated here, unlike the other constructor arguments.
            _errorHandler?.Invoke(this, exc);
        }
    }
}

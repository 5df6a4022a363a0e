/*
 * Wraps a Couchbase Lite query as an enumerable of entities. Enumeration runs the query lazily,
 * once, on first use. SubscribeForNotifications registers a change listener that parses each new
 * result set, replaces the cached results with it and passes it to the update handler. Listener
 * errors and exceptions thrown inside the listener go to the error handler. Dispose disposes the
 * query.
 */
using OblaDor.Maui.Core.Models;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using IQuery = Couchbase.Lite.Query.IQuery;

namespace OblaDor.Maui.Infrastructure.Data.Collections
{
    public class EntityCollection<TEntity> : IEnumerable<TEntity>, IDisposable where TEntity : Entity
    {
        private Lazy<IEnumerable<TEntity>> _lazyResult;
        private readonly Func<Result, TEntity> dataEntityParser;
        public IQuery Query { get; }

        public EntityCollection(IQuery query, Func<Result, TEntity> dataEntityParser)
        {
            Query = query;
            this.dataEntityParser = dataEntityParser;

            _lazyResult = new Lazy<IEnumerable<TEntity>>(GetResults);
        }

        public IEnumerator<TEntity> GetEnumerator() => _lazyResult.Value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public IDisposable SubscribeForNotifications(EventHandler<IEnumerable<TEntity>> updateHandler, EventHandler<Exception> errorHandler)
        {
            // Listener callbacks run on the caller's synchronization context when there is one,
            // otherwise on the default thread-pool scheduler.
            TaskScheduler scheduler = null;

            if (System.Threading.SynchronizationContext.Current != null)
            {
                scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            }
            else
            {
                scheduler = TaskScheduler.Default;
            }

            ListenerToken token = Query.AddChangeListener(scheduler, (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        errorHandler(this, args.Error);
                    }
                    else
                    {
                        List<Result> results = args.Results.AllResults();
                        // Select is deferred, so entities are parsed whenever parsedResults is
                        // enumerated, and again on each enumeration.
                        IEnumerable<TEntity> parsedResults = results.Select(ParseObject);

                        // From now on, enumerating this collection returns the latest change set
                        // instead of running the query again.
                        _lazyResult = new Lazy<IEnumerable<TEntity>>(() => parsedResults);

                        updateHandler(this, parsedResults);
                    }
                }
                catch (Exception exc)
                {
                    errorHandler(this, exc);
                }
            });

            // Disposing the returned object removes the change listener.
            return new DisposableAction(() => token.Remove());
        }

        /// <summary>
        /// The row index that Select supplies is ignored.
        /// </summary>
        private TEntity ParseObject(Result result, int num)
        {
            return dataEntityParser(result);
        }

        private IEnumerable<TEntity> GetResults()
        {
            return Query.Execute().AllResults()
                .Select(ParseObject);
        }

        public void Dispose()
        {
            Query.Dispose();
        }
    }
}

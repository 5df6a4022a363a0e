// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Text;

namespace Couchbase.Lite.Query;

public interface IQuery : IDisposable
{
    IResultSet Execute();

    /// <summary>A readable description of the query.</summary>
    string Explain();

    /// <summary>
    /// Makes the query live: the handler gets the current results soon after (never inline), then new results
    /// whenever a collection the query reads changes. It runs on the scheduler, or the thread pool when null.
    /// </summary>
    ListenerToken AddChangeListener(TaskScheduler? scheduler, EventHandler<QueryChangedEventArgs> handler);
}

public interface ISelect : IQuery
{
    IFrom From(IQueryDataSource dataSource);
}

public interface IFrom : IQuery
{
    IJoins Join(params IJoin[] joins);

    IWhere Where(IExpression expression);
}

public interface IJoins : IQuery
{
    IWhere Where(IExpression expression);
}

public interface IWhere : IQuery
{
    IGroupBy GroupBy(params IExpression[] expressions);

    IOrderBy OrderBy(params IOrdering[] orderings);
}

public interface IGroupBy : IQuery
{
    IOrderBy OrderBy(params IOrdering[] orderings);
}

public interface IOrderBy : IQuery
{
    ILimit Limit(IExpression limit);
}

public interface ILimit : IQuery
{
}

/// <summary>The one query class behind every builder step.</summary>
internal sealed class BuiltQuery(SelectColumn[] columns) : ISelect, IFrom, IJoins, IWhere, IGroupBy, IOrderBy, ILimit
{
    private readonly List<JoinClause> _joins = [];
    private readonly List<Node> _groupBy = [];
    private readonly List<SortOrder> _orderBy = [];
    private readonly ListenerSet<QueryChangedEventArgs> _listeners = new();
    private readonly object _runLock = new();
    private readonly object _watchLock = new();
    private CollectionSource? _from;
    private Node? _where;
    private Node? _limit;
    private Collection[]? _watched;
    private int _refreshQueued;

    public IFrom From(IQueryDataSource dataSource)
    {
        _from = CollectionSource.Of(dataSource);
        return this;
    }

    public IJoins Join(params IJoin[] joins)
    {
        _joins.AddRange(joins.Cast<JoinClause>());
        return this;
    }

    public IWhere Where(IExpression expression)
    {
        _where = Node.Of(expression);
        return this;
    }

    public IGroupBy GroupBy(params IExpression[] expressions)
    {
        _groupBy.AddRange(expressions.Select(Node.Of));
        return this;
    }

    public IOrderBy OrderBy(params IOrdering[] orderings)
    {
        _orderBy.AddRange(orderings.Cast<SortOrder>());
        return this;
    }

    public ILimit Limit(IExpression limit)
    {
        _limit = Node.Of(limit);
        return this;
    }

    public IResultSet Execute() => new ResultSet(Evaluator.Run(Plan()));

    /// <summary>
    /// In this stub this returns only an N1QL-like rendering of the builder state, whereas
    /// Couchbase Lite's Explain reports the SQLite statement the query is compiled into and its
    /// query plan.
    /// </summary>
    public string Explain() => ToString();

    public ListenerToken AddChangeListener(TaskScheduler? scheduler, EventHandler<QueryChangedEventArgs> handler)
    {
        var token = _listeners.Add(handler, scheduler, out var id);
        Watch();
        Task.Run(() => RunAndNotify(id));
        return token;
    }

    public void Dispose()
    {
        _listeners.Clear();
        Unwatch();
    }

    public override string ToString()
    {
        var text = new StringBuilder("SELECT ").AppendJoin(", ", columns.Select(c => c.ToString()));
        if (_from is not null)
        {
            text.Append(" FROM ").Append(_from);
        }
        foreach (var join in _joins)
        {
            text.Append(' ').Append(join);
        }
        if (_where is not null)
        {
            text.Append(" WHERE ").Append(_where);
        }
        if (_groupBy.Count > 0)
        {
            text.Append(" GROUP BY ").AppendJoin(", ", _groupBy.Select(g => g.ToString()));
        }
        if (_orderBy.Count > 0)
        {
            text.Append(" ORDER BY ").AppendJoin(", ", _orderBy.Select(o => o.ToString()));
        }
        if (_limit is not null)
        {
            text.Append(" LIMIT ").Append(_limit);
        }
        return text.ToString();
    }

    private QueryPlan Plan() => new(
        columns,
        _from ?? throw new InvalidOperationException("The query has no From(...)."),
        _joins,
        _where,
        _groupBy,
        _orderBy,
        _limit);

    private void Watch()
    {
        lock (_watchLock)
        {
            if (_watched is not null)
            {
                return;
            }
            _listeners.Emptied += Unwatch;
            var plan = Plan();
            _watched = [plan.From.Collection, .. plan.Joins.Select(j => j.Source.Collection)];
            foreach (var collection in _watched.Distinct())
            {
                collection.ContentChanged += OnContentChanged;
            }
        }
    }

    private void Unwatch()
    {
        lock (_watchLock)
        {
            _listeners.Emptied -= Unwatch;
            foreach (var collection in _watched?.Distinct() ?? [])
            {
                collection.ContentChanged -= OnContentChanged;
            }
            _watched = null;
        }
    }

    private void OnContentChanged()
    {
        // Changes arriving while a refresh is queued are folded into it.
        if (Interlocked.Exchange(ref _refreshQueued, 1) == 0)
        {
            Task.Run(() =>
            {
                Interlocked.Exchange(ref _refreshQueued, 0);
                RunAndNotify(null);
            });
        }
    }

    /// <summary>Runs the query and queues the results for one listener (id) or all; runs are serialised so
    /// listeners receive results in the order they were computed.</summary>
    private void RunAndNotify(long? id)
    {
        lock (_runLock)
        {
            QueryChangedEventArgs args;
            try
            {
                args = new QueryChangedEventArgs(new ResultSet(Evaluator.Run(Plan())), null);
            }
            catch (Exception e)
            {
                args = new QueryChangedEventArgs(new ResultSet([]), e);
            }
            if (id is { } one)
            {
                _listeners.RaiseTo(one, this, args);
            }
            else
            {
                _listeners.Raise(this, args);
            }
        }
    }
}

internal sealed record QueryPlan(
    SelectColumn[] Columns,
    CollectionSource From,
    IReadOnlyList<JoinClause> Joins,
    Node? Where,
    IReadOnlyList<Node> GroupBy,
    IReadOnlyList<SortOrder> OrderBy,
    Node? Limit);

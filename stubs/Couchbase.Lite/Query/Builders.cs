// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
namespace Couchbase.Lite.Query;

public interface ISelectResult
{
}

public interface ISelectResultAs : ISelectResult
{
    ISelectResult As(string alias);
}

public interface ISelectResultFrom : ISelectResult
{
    ISelectResult From(string alias);
}

/// <summary>
/// A query source. Deliberately not named IDataSource (the real package's name): the app's own
/// Extensions.CouchbaseLite.Services.IDataSource is imported next to this namespace.
/// </summary>
public interface IQueryDataSource
{
}

public interface IDataSourceAs : IQueryDataSource
{
    IDataSourceAs As(string alias);
}

public interface IJoin
{
}

public interface IJoinOn
{
    IJoin On(IExpression expression);
}

public interface IOrdering
{
}

public interface ISortOrder : IOrdering
{
    IOrdering Ascending();

    IOrdering Descending();
}

public interface IValueIndex
{
}

public interface IValueIndexItem
{
}

public static class SelectResult
{
    public static ISelectResultAs Expression(IExpression expression) => new SelectColumn(Node.Of(expression), null, null);

    public static ISelectResultAs Property(string property) => new SelectColumn(new PropertyNode(property, null), null, null);

    /// <summary>The whole document of the only source or, with From, of an alias.</summary>
    public static ISelectResultFrom All() => new SelectColumn(null, null, null);
}

public static class DataSource
{
    /// <summary>A collection, aliased by its name unless As gives another alias.</summary>
    public static IDataSourceAs Collection(Collection collection)
    {
        ArgumentNullException.ThrowIfNull(collection);
        return new CollectionSource(collection, collection.Name);
    }
}

public static class Join
{
    public static IJoinOn InnerJoin(IQueryDataSource dataSource) => new JoinBuilder(CollectionSource.Of(dataSource), leftOuter: false);

    public static IJoinOn LeftOuterJoin(IQueryDataSource dataSource) => new JoinBuilder(CollectionSource.Of(dataSource), leftOuter: true);

    private sealed class JoinBuilder(CollectionSource source, bool leftOuter) : IJoinOn
    {
        public IJoin On(IExpression expression) => new JoinClause(source, leftOuter, Node.Of(expression));
    }
}

public static class Ordering
{
    public static ISortOrder Expression(IExpression expression) => new SortOrder(Node.Of(expression), descending: false);
}

public static class ValueIndexItem
{
    public static IValueIndexItem Expression(IExpression expression) => new IndexItem(Node.Of(expression));
}

public static class IndexBuilder
{
    public static IValueIndex ValueIndex(params IValueIndexItem[] items) => new ValueIndexDefinition([.. items.Cast<IndexItem>()]);
}

public static class QueryBuilder
{
    public static ISelect Select(params ISelectResult[] results) => new BuiltQuery([.. results.Cast<SelectColumn>()]);
}

// ---- builder parts

internal sealed class SelectColumn(Node? expression, string? alias, string? fromAlias) : ISelectResultAs, ISelectResultFrom
{
    /// <summary>Null for All().</summary>
    public Node? Expression => expression;

    public ISelectResult As(string newAlias) => new SelectColumn(expression, newAlias, fromAlias);

    public ISelectResult From(string newFromAlias) => new SelectColumn(expression, alias, newFromAlias);

    public object? Evaluate(EvalContext context)
    {
        if (expression is not null)
        {
            return expression.Evaluate(context);
        }
        return context.Row.TryGetValue(fromAlias ?? context.DefaultAlias, out var record) && record is not null
            ? record.Body
            : Values.Missing;
    }

    public string ColumnName(string defaultAlias, int index) => alias ?? expression switch
    {
        null => fromAlias ?? defaultAlias,
        PropertyNode property => property.Path.Split('.')[^1],
        MetaNode meta => meta.ColumnName,
        _ => $"${index + 1}"
    };

    public override string ToString() => (expression?.ToString() ?? (fromAlias is null ? "*" : $"{fromAlias}.*")) +
                                         (alias is null ? "" : $" AS {alias}");
}

internal sealed class CollectionSource(Collection collection, string alias) : IDataSourceAs
{
    public Collection Collection => collection;

    public string Alias => alias;

    public IDataSourceAs As(string newAlias) => new CollectionSource(collection, newAlias);

    public static CollectionSource Of(IQueryDataSource dataSource) =>
        dataSource as CollectionSource ?? throw new ArgumentException("Unsupported data source.");

    public override string ToString() => $"{collection.FullName} AS {alias}";
}

internal sealed class JoinClause(CollectionSource source, bool leftOuter, Node on) : IJoin
{
    public CollectionSource Source => source;

    public bool LeftOuter => leftOuter;

    public Node On => on;

    public override string ToString() => $"{(leftOuter ? "LEFT OUTER JOIN" : "JOIN")} {source} ON {on}";
}

internal sealed class SortOrder(Node expression, bool descending) : ISortOrder
{
    public Node Expression => expression;

    public bool IsDescending => descending;

    public IOrdering Ascending() => new SortOrder(expression, false);

    public IOrdering Descending() => new SortOrder(expression, true);

    public override string ToString() => $"{expression} {(descending ? "DESC" : "ASC")}";
}

internal sealed class IndexItem(Node expression) : IValueIndexItem
{
    public override string ToString() => expression.ToString() ?? "";
}

/// <summary>
/// This only records its items for display, and queries here always scan every document; a
/// Couchbase Lite value index can serve queries.
/// </summary>
internal sealed class ValueIndexDefinition(IndexItem[] items) : IValueIndex
{
    public override string ToString() => string.Join(", ", items.Select(i => i.ToString()));
}

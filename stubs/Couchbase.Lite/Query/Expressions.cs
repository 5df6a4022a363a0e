// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Collections;
using System.Globalization;

namespace Couchbase.Lite.Query;

public interface IExpression
{
    IExpression And(IExpression expression);

    IExpression Or(IExpression expression);

    IExpression EqualTo(IExpression expression);

    IExpression GreaterThan(IExpression expression);

    IExpression GreaterThanOrEqualTo(IExpression expression);

    IExpression LessThan(IExpression expression);

    IExpression LessThanOrEqualTo(IExpression expression);

    IExpression Like(IExpression expression);

    IExpression Regex(IExpression expression);

    IExpression In(params IExpression[] expressions);

    IExpression IsValued();

    IExpression IsNotValued();
}

public interface IPropertyExpression : IExpression
{
    IExpression From(string alias);
}

public interface IMetaExpression : IExpression
{
    IExpression From(string alias);
}

public interface IVariableExpression : IExpression
{
}

public interface IArrayExpressionIn
{
    IArrayExpressionSatisfies In(IExpression expression);
}

public interface IArrayExpressionSatisfies
{
    IExpression Satisfies(IExpression expression);
}

/// <summary>Factories of expressions.</summary>
public static class Expression
{
    /// <summary>A property path ("name", "schedule.dateTime") of the query's only source or, with From, of an alias.</summary>
    public static IPropertyExpression Property(string property) => new PropertyNode(property, null);

    public static IExpression String(string? value) => new ConstantNode(value);

    public static IExpression Int(int value) => new ConstantNode((long)value);

    public static IExpression Boolean(bool value) => new ConstantNode(value);

    /// <summary>A date compares as its round-trip ("o") string, the form dates are stored in.</summary>
    public static IExpression Date(DateTimeOffset value) => new ConstantNode(value.ToString("o", CultureInfo.InvariantCulture));

    public static IExpression Array(IList? value) => new ConstantNode(Values.ToInternal(value, null));

    public static IExpression Value(object? value) => new ConstantNode(Values.ToInternal(value, null));

    /// <summary>"*", as in COUNT(*).</summary>
    public static IExpression All() => new AllNode();
}

public static class Function
{
    public static IExpression Upper(IExpression expression) => new FunctionNode("UPPER", Node.Of(expression));

    public static IExpression Lower(IExpression expression) => new FunctionNode("LOWER", Node.Of(expression));

    public static IExpression Count(IExpression expression) => new CountNode(Node.Of(expression));
}

public static class ArrayFunction
{
    public static IExpression Contains(IExpression expression, IExpression value) =>
        new FunctionNode("ARRAY_CONTAINS", Node.Of(expression), Node.Of(value));

    public static IExpression Length(IExpression expression) => new FunctionNode("ARRAY_LENGTH", Node.Of(expression));
}

public static class ArrayExpression
{
    /// <summary>A variable of ANY … SATISFIES; a dotted name ("showroom.floor") reads a path of the bound element.</summary>
    public static IVariableExpression Variable(string name) => new VariableNode(name);

    public static IArrayExpressionIn Any(IVariableExpression variable) => new AnyBuilder((VariableNode)variable);

    private sealed class AnyBuilder(VariableNode variable) : IArrayExpressionIn, IArrayExpressionSatisfies
    {
        private Node? _array;

        public IArrayExpressionSatisfies In(IExpression expression)
        {
            _array = Node.Of(expression);
            return this;
        }

        public IExpression Satisfies(IExpression expression) =>
            new AnyNode(variable.Root, _array ?? throw new InvalidOperationException("ANY needs In(...)."), Node.Of(expression));
    }
}

/// <summary>Document metadata.</summary>
public static class Meta
{
    public static IMetaExpression ID => new MetaNode(MetaKind.Id, null);

    public static IMetaExpression Sequence => new MetaNode(MetaKind.Sequence, null);

    public static IMetaExpression IsDeleted => new MetaNode(MetaKind.IsDeleted, null);

    public static IMetaExpression Expiration => new MetaNode(MetaKind.Expiration, null);

    public static IMetaExpression RevisionID => new MetaNode(MetaKind.RevisionId, null);
}

// ---- expression tree

/// <summary>Values a node is evaluated against: one joined row (alias → document, null when a left join found none),
/// its group when aggregating, bound ANY variables and, for ORDER BY, the projected columns.</summary>
internal sealed class EvalContext
{
    public required IReadOnlyDictionary<string, DocumentRecord?> Row { get; init; }

    public required string DefaultAlias { get; init; }

    public IReadOnlyList<IReadOnlyDictionary<string, DocumentRecord?>>? Group { get; init; }

    public IReadOnlyDictionary<string, object?>? Variables { get; init; }

    public IReadOnlyList<KeyValuePair<string, object?>>? Columns { get; set; }

    public EvalContext With(string variable, object? value) => new()
    {
        Row = Row,
        DefaultAlias = DefaultAlias,
        Group = Group,
        Columns = Columns,
        Variables = new Dictionary<string, object?>(Variables ?? new Dictionary<string, object?>()) { [variable] = value }
    };
}

internal abstract class Node : IExpression
{
    public static Node Of(IExpression expression) =>
        expression as Node ?? throw new ArgumentException($"Unsupported expression {expression?.GetType().Name}.");

    public abstract object? Evaluate(EvalContext context);

    public virtual IEnumerable<Node> Children => [];

    public bool HasAggregate => this is CountNode || Children.Any(c => c.HasAggregate);

    public IExpression And(IExpression expression) => new BinaryNode(BinaryOp.And, this, Of(expression));

    public IExpression Or(IExpression expression) => new BinaryNode(BinaryOp.Or, this, Of(expression));

    public IExpression EqualTo(IExpression expression) => new BinaryNode(BinaryOp.Equal, this, Of(expression));

    public IExpression GreaterThan(IExpression expression) => new BinaryNode(BinaryOp.Greater, this, Of(expression));

    public IExpression GreaterThanOrEqualTo(IExpression expression) => new BinaryNode(BinaryOp.GreaterOrEqual, this, Of(expression));

    public IExpression LessThan(IExpression expression) => new BinaryNode(BinaryOp.Less, this, Of(expression));

    public IExpression LessThanOrEqualTo(IExpression expression) => new BinaryNode(BinaryOp.LessOrEqual, this, Of(expression));

    public IExpression Like(IExpression expression) => new BinaryNode(BinaryOp.Like, this, Of(expression));

    public IExpression Regex(IExpression expression) => new BinaryNode(BinaryOp.Regex, this, Of(expression));

    public IExpression In(params IExpression[] expressions) => new InNode(this, [.. expressions.Select(Of)]);

    public IExpression IsValued() => new ValuedNode(this, true);

    public IExpression IsNotValued() => new ValuedNode(this, false);
}

internal sealed class ConstantNode(object? value) : Node
{
    public override object? Evaluate(EvalContext context) => value;

    public override string ToString() => value is string s ? $"'{s}'" : Values.ToJson(value);
}

internal sealed class AllNode : Node
{
    public override object? Evaluate(EvalContext context) => true;

    public override string ToString() => "*";
}

internal sealed class PropertyNode(string path, string? alias) : Node, IPropertyExpression
{
    public string Path => path;

    public string? Alias => alias;

    public IExpression From(string fromAlias) => new PropertyNode(path, fromAlias);

    public override object? Evaluate(EvalContext context)
    {
        var value = context.Row.TryGetValue(alias ?? context.DefaultAlias, out var record)
            ? record is null ? Values.Missing : N1ql.Walk(record.Body, path)
            : Values.Missing;
        if (ReferenceEquals(value, Values.Missing) && alias is null && context.Columns is not null)
        {
            // ORDER BY may name a result column (a select alias) instead of a document property.
            var root = path.Split('.', 2);
            foreach (var column in context.Columns)
            {
                if (column.Key == root[0])
                {
                    return root.Length == 1 ? column.Value : N1ql.Walk(column.Value, root[1]);
                }
            }
        }
        return value;
    }

    public override string ToString() => alias is null ? path : $"{alias}.{path}";
}

internal enum MetaKind
{
    Id,
    Sequence,
    IsDeleted,
    Expiration,
    RevisionId
}

internal sealed class MetaNode(MetaKind kind, string? alias) : Node, IMetaExpression
{
    public MetaKind Kind => kind;

    public IExpression From(string fromAlias) => new MetaNode(kind, fromAlias);

    public override object? Evaluate(EvalContext context)
    {
        if (!context.Row.TryGetValue(alias ?? context.DefaultAlias, out var record) || record is null)
        {
            return Values.Missing;
        }
        // Meta.Expiration lands in this fallback, so in this stub it always evaluates to null, or
        // to MISSING when the row has no document for the alias; Couchbase Lite instead gives the
        // document's expiration time when one is set.
        return kind switch
        {
            MetaKind.Id => record.Id,
            MetaKind.Sequence => record.Seq,
            MetaKind.IsDeleted => record.Deleted,
            MetaKind.RevisionId => record.Rev,
            _ => null
        };
    }

    public string ColumnName => kind switch
    {
        MetaKind.Id => "id",
        MetaKind.Sequence => "sequence",
        MetaKind.IsDeleted => "deleted",
        MetaKind.Expiration => "expiration",
        _ => "revisionID"
    };

    public override string ToString() => $"meta({alias}).{ColumnName}";
}

internal sealed class VariableNode(string name) : Node, IVariableExpression
{
    public string Root => name.Split('.', 2)[0];

    public override object? Evaluate(EvalContext context)
    {
        var parts = name.Split('.', 2);
        if (context.Variables is null || !context.Variables.TryGetValue(parts[0], out var value))
        {
            return Values.Missing;
        }
        return parts.Length == 1 ? value : N1ql.Walk(value, parts[1]);
    }

    public override string ToString() => name;
}

internal enum BinaryOp
{
    And,
    Or,
    Equal,
    Greater,
    GreaterOrEqual,
    Less,
    LessOrEqual,
    Like,
    Regex
}

internal sealed class BinaryNode(BinaryOp op, Node left, Node right) : Node
{
    public override IEnumerable<Node> Children => [left, right];

    public override object? Evaluate(EvalContext context)
    {
        switch (op)
        {
            case BinaryOp.And:
                return N1ql.IsTrue(left.Evaluate(context)) && N1ql.IsTrue(right.Evaluate(context));
            case BinaryOp.Or:
                return N1ql.IsTrue(left.Evaluate(context)) || N1ql.IsTrue(right.Evaluate(context));
        }
        var a = left.Evaluate(context);
        var b = right.Evaluate(context);
        if (ReferenceEquals(a, Values.Missing) || ReferenceEquals(b, Values.Missing))
        {
            return Values.Missing;
        }
        if (a is null || b is null)
        {
            return null;
        }
        return op switch
        {
            BinaryOp.Equal => N1ql.Compare(a, b) == 0,
            BinaryOp.Greater => N1ql.Compare(a, b) > 0,
            BinaryOp.GreaterOrEqual => N1ql.Compare(a, b) >= 0,
            BinaryOp.Less => N1ql.Compare(a, b) < 0,
            BinaryOp.LessOrEqual => N1ql.Compare(a, b) <= 0,
            BinaryOp.Like => a is string s && b is string pattern ? N1ql.LikeRegex(pattern).IsMatch(s) : null,
            _ => a is string s && b is string pattern ? N1ql.Regex(pattern).IsMatch(s) : null
        };
    }

    public override string ToString()
    {
        var symbol = op switch
        {
            BinaryOp.And => "AND",
            BinaryOp.Or => "OR",
            BinaryOp.Equal => "=",
            BinaryOp.Greater => ">",
            BinaryOp.GreaterOrEqual => ">=",
            BinaryOp.Less => "<",
            BinaryOp.LessOrEqual => "<=",
            BinaryOp.Like => "LIKE",
            _ => null
        };
        return symbol is null ? $"REGEXP_LIKE({left}, {right})" : $"({left} {symbol} {right})";
    }
}

internal sealed class InNode(Node left, Node[] list) : Node
{
    public override IEnumerable<Node> Children => [left, .. list];

    public override object? Evaluate(EvalContext context)
    {
        var value = left.Evaluate(context);
        if (value is null || ReferenceEquals(value, Values.Missing))
        {
            return value;
        }
        return list.Any(item => item.Evaluate(context) is { } candidate && !ReferenceEquals(candidate, Values.Missing) &&
                                N1ql.Compare(value, candidate) == 0);
    }

    public override string ToString() => $"({left} IN [{string.Join(", ", list.Select(n => n.ToString()))}])";
}

internal sealed class ValuedNode(Node operand, bool valued) : Node
{
    public override IEnumerable<Node> Children => [operand];

    public override object? Evaluate(EvalContext context)
    {
        var value = operand.Evaluate(context);
        var isValued = value is not null && !ReferenceEquals(value, Values.Missing);
        return isValued == valued;
    }

    public override string ToString() => $"({operand} {(valued ? "IS VALUED" : "IS NOT VALUED")})";
}

internal sealed class FunctionNode(string name, params Node[] arguments) : Node
{
    public override IEnumerable<Node> Children => arguments;

    public override object? Evaluate(EvalContext context)
    {
        var first = arguments[0].Evaluate(context);
        if (ReferenceEquals(first, Values.Missing))
        {
            return Values.Missing;
        }
        switch (name)
        {
            case "UPPER":
                return first is string upper ? upper.ToUpperInvariant() : null;
            case "LOWER":
                return first is string lower ? lower.ToLowerInvariant() : null;
            case "ARRAY_LENGTH":
                return first is List<object?> array ? (long)array.Count : null;
            default: // ARRAY_CONTAINS
                if (first is not List<object?> items)
                {
                    return null;
                }
                var value = arguments[1].Evaluate(context);
                if (value is null || ReferenceEquals(value, Values.Missing))
                {
                    return false;
                }
                return items.Any(item => item is not null && N1ql.Compare(item, value) == 0);
        }
    }

    public override string ToString() => $"{name}({string.Join(", ", arguments.Select(a => a.ToString()))})";
}

internal sealed class CountNode(Node argument) : Node
{
    public override IEnumerable<Node> Children => [argument];

    public override object? Evaluate(EvalContext context)
    {
        var rows = context.Group ?? [context.Row];
        long count = 0;
        foreach (var row in rows)
        {
            var value = argument.Evaluate(new EvalContext { Row = row, DefaultAlias = context.DefaultAlias, Variables = context.Variables });
            if (value is not null && !ReferenceEquals(value, Values.Missing))
            {
                count++;
            }
        }
        return count;
    }

    public override string ToString() => $"COUNT({argument})";
}

internal sealed class AnyNode(string variable, Node array, Node condition) : Node
{
    public override IEnumerable<Node> Children => [array, condition];

    public override object? Evaluate(EvalContext context)
    {
        var items = array.Evaluate(context);
        if (items is not List<object?> list)
        {
            return ReferenceEquals(items, Values.Missing) ? Values.Missing : false;
        }
        return list.Any(item => N1ql.IsTrue(condition.Evaluate(context.With(variable, item))));
    }

    public override string ToString() => $"(ANY {variable} IN {array} SATISFIES {condition} END)";
}

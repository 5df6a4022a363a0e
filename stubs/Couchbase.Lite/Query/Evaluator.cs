// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Collections.Concurrent;
using System.Text;
using RegularExpression = System.Text.RegularExpressions.Regex;
using RegexOptions = System.Text.RegularExpressions.RegexOptions;

namespace Couchbase.Lite.Query;

/// <summary>N1QL value rules: MISSING and NULL, truth, and the type order missing &lt; null &lt; false &lt; true &lt;
/// numbers &lt; strings &lt; arrays &lt; objects.</summary>
internal static class N1ql
{
    private static readonly ConcurrentDictionary<string, RegularExpression> LikeCache = new();
    private static readonly ConcurrentDictionary<string, RegularExpression> RegexCache = new();

    public static object? Walk(object? value, string path)
    {
        foreach (var part in path.Split('.'))
        {
            if (value is not Dictionary<string, object?> dictionary || !dictionary.TryGetValue(part, out value))
            {
                return Values.Missing;
            }
        }
        return value;
    }

    public static bool IsTrue(object? value) => value switch
    {
        bool b => b,
        long l => l != 0,
        int i => i != 0,
        double d => d != 0,
        _ => false
    };

    private static int Rank(object? value) => value switch
    {
        _ when ReferenceEquals(value, Values.Missing) => 0,
        null => 1,
        bool => 2,
        long or int or double => 3,
        string => 4,
        List<object?> => 5,
        _ => 6
    };

    public static int Compare(object? a, object? b)
    {
        int rankA = Rank(a), rankB = Rank(b);
        if (rankA != rankB)
        {
            return rankA.CompareTo(rankB);
        }
        switch (a)
        {
            case bool boolA:
                return boolA.CompareTo((bool)b!);
            case long or int or double:
                if (a is not double && b is not double)
                {
                    return Convert.ToInt64(a).CompareTo(Convert.ToInt64(b));
                }
                return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            case string stringA:
                return string.CompareOrdinal(stringA, (string)b!);
            case List<object?> listA:
                var listB = (List<object?>)b!;
                for (var i = 0; i < Math.Min(listA.Count, listB.Count); i++)
                {
                    var c = Compare(listA[i], listB[i]);
                    if (c != 0)
                    {
                        return c;
                    }
                }
                return listA.Count.CompareTo(listB.Count);
            case Dictionary<string, object?>:
                return string.CompareOrdinal(Values.ToJson(a), Values.ToJson(b));
            default:
                return 0;
        }
    }

    /// <summary>LIKE: % any run, _ one character, anchored and case-sensitive.</summary>
    public static RegularExpression LikeRegex(string pattern) => LikeCache.GetOrAdd(pattern, p =>
    {
        var regex = new StringBuilder("^");
        foreach (var ch in p)
        {
            regex.Append(ch switch
            {
                '%' => ".*",
                '_' => ".",
                _ => RegularExpression.Escape(ch.ToString())
            });
        }
        return new RegularExpression(regex.Append('$').ToString(), RegexOptions.Singleline | RegexOptions.CultureInvariant);
    });

    public static RegularExpression Regex(string pattern) =>
        RegexCache.GetOrAdd(pattern, p => new RegularExpression(p, RegexOptions.CultureInvariant));

    public static string GroupKey(object? value) => ReferenceEquals(value, Values.Missing) ? "\u0000" : Values.ToJson(value);
}

/// <summary>
/// Runs a query over snapshots of its collections: nested-loop joins, WHERE, grouping (COUNT per group, other
/// columns from the group's first row), projection, ORDER BY (falling back to result columns), LIMIT.
/// </summary>
internal static class Evaluator
{
    public static List<Result> Run(QueryPlan plan)
    {
        var defaultAlias = plan.From.Alias;
        var database = plan.From.Collection.Database;
        EvalContext Context(IReadOnlyDictionary<string, DocumentRecord?> row) => new() { Row = row, DefaultAlias = defaultAlias };

        var rows = plan.From.Collection.Snapshot()
            .Select(record => new Dictionary<string, DocumentRecord?> { [defaultAlias] = record })
            .ToList();

        foreach (var join in plan.Joins)
        {
            var right = join.Source.Collection.Snapshot();
            var joined = new List<Dictionary<string, DocumentRecord?>>();
            foreach (var row in rows)
            {
                var matched = false;
                foreach (var record in right)
                {
                    var candidate = new Dictionary<string, DocumentRecord?>(row) { [join.Source.Alias] = record };
                    if (N1ql.IsTrue(join.On.Evaluate(Context(candidate))))
                    {
                        joined.Add(candidate);
                        matched = true;
                    }
                }
                if (!matched && join.LeftOuter)
                {
                    joined.Add(new Dictionary<string, DocumentRecord?>(row) { [join.Source.Alias] = null });
                }
            }
            rows = joined;
        }

        if (plan.Where is not null)
        {
            rows = [.. rows.Where(row => N1ql.IsTrue(plan.Where.Evaluate(Context(row))))];
        }

        List<EvalContext> outputs;
        if (plan.GroupBy.Count > 0 || plan.Columns.Any(c => c.Expression?.HasAggregate == true))
        {
            var groups = plan.GroupBy.Count == 0
                ? [rows]
                : rows.GroupBy(row => string.Join("\u0001", plan.GroupBy.Select(g => N1ql.GroupKey(g.Evaluate(Context(row))))))
                    .Select(g => g.ToList())
                    .ToList();
            outputs = [.. groups.Select(group => new EvalContext
            {
                Row = group.FirstOrDefault() ?? new Dictionary<string, DocumentRecord?> { [defaultAlias] = null },
                DefaultAlias = defaultAlias,
                Group = group
            })];
        }
        else
        {
            outputs = [.. rows.Select(Context)];
        }

        var names = plan.Columns.Select((c, i) => c.ColumnName(defaultAlias, i)).ToArray();
        foreach (var output in outputs)
        {
            output.Columns = [.. plan.Columns.Select((c, i) => new KeyValuePair<string, object?>(names[i], c.Evaluate(output)))];
        }

        if (plan.OrderBy.Count > 0)
        {
            var keyed = outputs
                .Select((output, index) => (output, index, keys: plan.OrderBy.Select(o => o.Expression.Evaluate(output)).ToArray()))
                .ToList();
            keyed.Sort((x, y) =>
            {
                for (var i = 0; i < plan.OrderBy.Count; i++)
                {
                    var c = N1ql.Compare(x.keys[i], y.keys[i]);
                    if (c != 0)
                    {
                        return plan.OrderBy[i].IsDescending ? -c : c;
                    }
                }
                // Ties keep their earlier order here; Couchbase Lite gives no such guarantee for
                // equal sort keys.
                return x.index.CompareTo(y.index);
            });
            outputs = [.. keyed.Select(k => k.output)];
        }

        if (plan.Limit is not null)
        {
            var limit = Values.AsLong(plan.Limit.Evaluate(outputs.FirstOrDefault() ?? Context(new Dictionary<string, DocumentRecord?>())));
            outputs = [.. outputs.Take((int)Math.Clamp(limit, 0, int.MaxValue))];
        }

        return [.. outputs.Select(o => new Result(names, [.. o.Columns!.Select(c => c.Value)], database))];
    }
}

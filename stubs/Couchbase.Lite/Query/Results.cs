// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Collections;

namespace Couchbase.Lite.Query;

/// <summary>One result row: columns by name (IDictionaryObject; a MISSING column has no key) and by index (IArray).</summary>
public sealed class Result : IDictionaryObject, IArray
{
    private readonly string[] _names;
    private readonly object?[] _values;
    private readonly Database? _database;

    internal Result(string[] names, object?[] values, Database? database)
    {
        _names = names;
        _values = values;
        _database = database;
    }

    private bool IsMissing(int index) => ReferenceEquals(_values[index], Values.Missing);

    private object? Raw(string key)
    {
        for (var i = 0; i < _names.Length; i++)
        {
            if (_names[i] == key && !IsMissing(i))
            {
                return _values[i];
            }
        }
        return null;
    }

    private object? Raw(int index) => index >= 0 && index < _values.Length && !IsMissing(index) ? _values[index] : null;

    public object? GetValue(string key) => Values.ToPublic(Raw(key), _database);

    public string? GetString(string key) => Raw(key) as string;

    public int GetInt(string key) => (int)Values.AsLong(Raw(key));

    public long GetLong(string key) => Values.AsLong(Raw(key));

    public double GetDouble(string key) => Values.AsDouble(Raw(key));

    public float GetFloat(string key) => (float)Values.AsDouble(Raw(key));

    public bool GetBoolean(string key) => Values.AsBoolean(Raw(key));

    public DateTimeOffset GetDate(string key) => Values.AsDate(Raw(key));

    public Blob? GetBlob(string key) => GetValue(key) as Blob;

    public ArrayObject? GetArray(string key) => GetValue(key) as ArrayObject;

    public DictionaryObject? GetDictionary(string key) => GetValue(key) as DictionaryObject;

    public object? GetValue(int index) => Values.ToPublic(Raw(index), _database);

    public int GetInt(int index) => (int)Values.AsLong(Raw(index));

    public List<object?> ToList() => [.. _values.Select(v => Values.ToPlain(v, _database))];

    IEnumerator<KeyValuePair<string, object?>> IEnumerable<KeyValuePair<string, object?>>.GetEnumerator() =>
        _names.Select((name, i) => (name, i))
            .Where(c => !IsMissing(c.i))
            .DistinctBy(c => c.name)
            .Select(c => new KeyValuePair<string, object?>(c.name, Values.ToPublic(_values[c.i], _database)))
            .GetEnumerator();

    IEnumerator<object?> IEnumerable<object?>.GetEnumerator() =>
        Enumerable.Range(0, _values.Length).Select(GetValue).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable<KeyValuePair<string, object?>>)this).GetEnumerator();

    public override string ToString() =>
        "{" + string.Join(", ", _names.Select((n, i) => $"{n}: {(IsMissing(i) ? "MISSING" : Values.ToJson(_values[i]))}")) + "}";
}

public interface IResultSet : IDisposable
{
    /// <summary>All rows, as a new list on every call.</summary>
    List<Result> AllResults();
}

internal sealed class ResultSet(List<Result> results) : IResultSet
{
    /// <summary>
    /// Each call here copies and returns every row again, while Couchbase Lite's result set is
    /// consumed as it is read, so calling AllResults a second time there gives an empty list.
    /// </summary>
    public List<Result> AllResults() => [.. results];

    /// <summary>
    /// Dispose does nothing in this stub, while Couchbase Lite's result set releases the native
    /// query resources behind its rows.
    /// </summary>
    public void Dispose()
    {
    }
}

public sealed class QueryChangedEventArgs : EventArgs
{
    internal QueryChangedEventArgs(IResultSet results, Exception? error)
    {
        Results = results;
        Error = error;
    }

    public IResultSet Results { get; }

    public Exception? Error { get; }
}

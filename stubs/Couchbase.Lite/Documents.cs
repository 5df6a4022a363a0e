// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Collections;

namespace Couchbase.Lite;

/// <summary>Read access to a dictionary: nested dictionaries come back as DictionaryObject, arrays as ArrayObject,
/// blobs as Blob; the typed getters coerce as Couchbase Lite does (missing or mismatched → 0, false or null).</summary>
public interface IDictionaryObject : IEnumerable<KeyValuePair<string, object?>>
{
    object? GetValue(string key);

    string? GetString(string key);

    int GetInt(string key);

    long GetLong(string key);

    double GetDouble(string key);

    float GetFloat(string key);

    bool GetBoolean(string key);

    DateTimeOffset GetDate(string key);

    Blob? GetBlob(string key);
}

/// <summary>Read access to an array by index.</summary>
public interface IArray : IEnumerable<object?>
{
    object? GetValue(int index);

    int GetInt(int index);

    /// <summary>The items as plain .NET values (nested dictionaries and lists, blobs as Blob).</summary>
    List<object?> ToList();
}

/// <summary>A stored dictionary (a document body or a nested object).</summary>
public class DictionaryObject : IDictionaryObject
{
    internal DictionaryObject(Dictionary<string, object?> data, Database? database)
    {
        Data = data;
        Database = database;
    }

    internal Dictionary<string, object?> Data { get; }

    internal Database? Database { get; }

    private object? Raw(string key) => Data.GetValueOrDefault(key);

    public object? GetValue(string key) => Values.ToPublic(Raw(key), Database);

    public string? GetString(string key) => Raw(key) as string;

    public int GetInt(string key) => (int)Values.AsLong(Raw(key));

    public long GetLong(string key) => Values.AsLong(Raw(key));

    public double GetDouble(string key) => Values.AsDouble(Raw(key));

    public float GetFloat(string key) => (float)Values.AsDouble(Raw(key));

    public bool GetBoolean(string key) => Values.AsBoolean(Raw(key));

    public DateTimeOffset GetDate(string key) => Values.AsDate(Raw(key));

    public Blob? GetBlob(string key) => GetValue(key) as Blob;

    public IEnumerator<KeyValuePair<string, object?>> GetEnumerator() =>
        Data.Select(kv => new KeyValuePair<string, object?>(kv.Key, Values.ToPublic(kv.Value, Database))).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override string ToString() => Values.ToJson(Data);
}

/// <summary>A stored array.</summary>
public class ArrayObject : IArray
{
    internal ArrayObject(List<object?> data, Database? database)
    {
        Data = data;
        Database = database;
    }

    internal List<object?> Data { get; }

    internal Database? Database { get; }

    public object? GetValue(int index) => Values.ToPublic(index >= 0 && index < Data.Count ? Data[index] : null, Database);

    public int GetInt(int index) => (int)Values.AsLong(index >= 0 && index < Data.Count ? Data[index] : null);

    public List<object?> ToList() => (List<object?>)Values.ToPlain(Data, Database)!;

    public IEnumerator<object?> GetEnumerator() => Data.Select(item => Values.ToPublic(item, Database)).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override string ToString() => Values.ToJson(Data);
}

/// <summary>A saved document as returned by Collection.GetDocument.</summary>
public class Document : IDisposable
{
    internal Document(string? id, Collection? collection)
    {
        Id = string.IsNullOrEmpty(id) ? "" : id;
        Collection = collection;
    }

    public string Id { get; internal set; }

    internal Collection? Collection { get; set; }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}

/// <summary>A document to save; a null or empty id gets a generated one on save.</summary>
public sealed class MutableDocument : Document
{
    public MutableDocument(string? id, IDictionary<string, object?> data) : base(id, null)
    {
        ArgumentNullException.ThrowIfNull(data);
        Data = data;
    }

    internal IDictionary<string, object?> Data { get; }
}

// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Collections;
using System.Globalization;
using System.Text.Json;

namespace Couchbase.Lite;

/// <summary>
/// The stored value model: null, long, double, bool, string, List&lt;object?&gt; and Dictionary&lt;string, object?&gt;
/// (blobs are dictionaries with "@type":"blob"), plus a MISSING sentinel inside queries. Converts what callers
/// put in, what they read back, and JSON.
/// </summary>
internal static class Values
{
    public static readonly object Missing = new MissingValue();

    private sealed class MissingValue
    {
        public override string ToString() => "MISSING";
    }

    /// <summary>Converts a caller's value into the stored model; blobs are written to the database's blob store.</summary>
    public static object? ToInternal(object? value, Database? db)
    {
        switch (value)
        {
            case null:
                return null;
            case string or bool or long or double:
                return value;
            case int or short or sbyte or byte or ushort or uint:
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            case ulong u:
                return u <= long.MaxValue ? (long)u : (double)u;
            case float or decimal:
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            case DateTimeOffset dto:
                return dto.ToString("o", CultureInfo.InvariantCulture);
            case DateTime dt:
                return new DateTimeOffset(dt).ToString("o", CultureInfo.InvariantCulture);
            case Blob blob:
                db?.WriteBlob(blob);
                return blob.ToProperties();
            case DictionaryObject dictionaryObject:
                return CopyTree(dictionaryObject.Data);
            case ArrayObject arrayObject:
                return CopyTree(arrayObject.Data);
            case IDictionary<string, object?> dictionary:
                return dictionary.ToDictionary(kv => kv.Key, kv => ToInternal(kv.Value, db));
            case IDictionary dictionary:
                var converted = new Dictionary<string, object?>();
                foreach (DictionaryEntry entry in dictionary)
                {
                    converted[Convert.ToString(entry.Key, CultureInfo.InvariantCulture) ?? ""] = ToInternal(entry.Value, db);
                }
                return converted;
            case IEnumerable sequence:
                return sequence.Cast<object?>().Select(item => ToInternal(item, db)).ToList();
            default:
                throw new ArgumentException($"Values of type {value.GetType().FullName} cannot be stored.");
        }
    }

    /// <summary>A stored value as handed to callers: DictionaryObject, ArrayObject, Blob or a primitive.</summary>
    public static object? ToPublic(object? value, Database? db) => value switch
    {
        Dictionary<string, object?> d when Blob.IsBlob(d) => new Blob(db, d),
        Dictionary<string, object?> d => new DictionaryObject(d, db),
        List<object?> l => new ArrayObject(l, db),
        _ when ReferenceEquals(value, Missing) => null,
        _ => value
    };

    /// <summary>A stored value as plain .NET collections (ToDictionary/ToList).</summary>
    public static object? ToPlain(object? value, Database? db) => value switch
    {
        Dictionary<string, object?> d when Blob.IsBlob(d) => new Blob(db, d),
        Dictionary<string, object?> d => d.ToDictionary(kv => kv.Key, kv => ToPlain(kv.Value, db)),
        List<object?> l => l.Select(item => ToPlain(item, db)).ToList(),
        _ when ReferenceEquals(value, Missing) => null,
        _ => value
    };

    public static object? CopyTree(object? value) => value switch
    {
        Dictionary<string, object?> d => d.ToDictionary(kv => kv.Key, kv => CopyTree(kv.Value)),
        List<object?> l => l.Select(CopyTree).ToList(),
        _ => value
    };

    // ---- typed getters, coercing the way Couchbase Lite does: a missing or mismatched value gives 0/false/null.

    public static long AsLong(object? value) => value switch
    {
        long l => l,
        double d => double.IsFinite(d) ? (long)d : 0,
        bool b => b ? 1 : 0,
        _ => 0
    };

    public static double AsDouble(object? value) => value switch
    {
        long l => l,
        double d => d,
        bool b => b ? 1 : 0,
        _ => 0
    };

    public static bool AsBoolean(object? value) => value switch
    {
        bool b => b,
        long l => l != 0,
        double d => d != 0,
        null => false,
        _ => !ReferenceEquals(value, Missing)
    };

    public static DateTimeOffset AsDate(object? value) =>
        value is string s && DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date)
            ? date
            : default;

    // ---- JSON

    public static void Write(Utf8JsonWriter writer, object? value)
    {
        switch (value)
        {
            case null:
                writer.WriteNullValue();
                break;
            case string s:
                writer.WriteStringValue(s);
                break;
            case bool b:
                writer.WriteBooleanValue(b);
                break;
            case long l:
                writer.WriteNumberValue(l);
                break;
            case double d:
                writer.WriteNumberValue(d);
                break;
            case List<object?> list:
                writer.WriteStartArray();
                foreach (var item in list)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
                break;
            case Dictionary<string, object?> dict:
                writer.WriteStartObject();
                foreach (var (key, item) in dict)
                {
                    writer.WritePropertyName(key);
                    Write(writer, item);
                }
                writer.WriteEndObject();
                break;
            default:
                throw new InvalidOperationException($"Unexpected stored value {value.GetType().FullName}.");
        }
    }

    public static object? Read(JsonElement element) => element.ValueKind switch
    {
        JsonValueKind.Object => element.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value)),
        JsonValueKind.Array => element.EnumerateArray().Select(Read).ToList(),
        JsonValueKind.String => element.GetString(),
        JsonValueKind.Number => element.TryGetInt64(out var l) ? l : element.GetDouble(),
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        _ => null
    };

    public static byte[] ToJsonBytes(object? value)
    {
        using var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream))
        {
            Write(writer, value);
        }
        return stream.ToArray();
    }

    public static string ToJson(object? value) => System.Text.Encoding.UTF8.GetString(ToJsonBytes(value));
}

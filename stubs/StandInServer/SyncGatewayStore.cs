// Stand-in for the outside servers the OblaDor app talks to (Couchbase Sync Gateway, product-data API,
// image host, telemetry ingestion), written for this app's tests and host. Not the real Sync Gateway.
//
// This file: the in-memory document store behind the Sync Gateway routes. One database-wide sequence,
// documents per keyspace "{db}.{scope}.{collection}", revisions "{gen}-{hash}", channels per document.
// Seed documents come from "{db}.{scope}.{collection}.json" files; pushed documents live in memory only.

using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer;

public sealed class StoredDocument
{
    public required string Id { get; init; }
    public required long Seq { get; init; }
    public required string Rev { get; init; }
    public required bool Deleted { get; init; }
    public required string[] Channels { get; init; }

    /// <summary>The body as received, without top-level "_" keys (_id, _rev, _channels, _deleted).</summary>
    public required JsonObject Body { get; init; }
}

public sealed class SyncGatewayStore
{
    private readonly object _lock = new();
    private readonly Dictionary<string, Dictionary<string, StoredDocument>> _keyspaces = new(StringComparer.Ordinal);
    private long _lastSeq;

    public SyncGatewayStore(string databaseName) => DatabaseName = databaseName;

    public string DatabaseName { get; }

    public long LastSeq { get { lock (_lock) { return _lastSeq; } } }

    /// <summary>Loads every "{db}.{scope}.{collection}.json" file of the folder, in file-name order.</summary>
    public IReadOnlyList<string> LoadSeed(string dataFolder, Func<string, string> substitute)
    {
        var loaded = new List<string>();
        foreach (var file in Directory.GetFiles(dataFolder, DatabaseName + ".*.json").OrderBy(f => f, StringComparer.Ordinal))
        {
            var keyspace = Path.GetFileNameWithoutExtension(file);
            if (keyspace.Split('.').Length != 3)
            {
                continue;
            }
            var array = JsonNode.Parse(substitute(File.ReadAllText(file)), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })
                as JsonArray ?? throw new InvalidDataException($"{file}: expected a JSON array of documents");
            foreach (var node in array)
            {
                var doc = node as JsonObject ?? throw new InvalidDataException($"{file}: every element must be an object");
                var id = doc["_id"]?.GetValue<string>() ?? throw new InvalidDataException($"{file}: a document has no _id");
                Put(keyspace, id, doc);
            }
            loaded.Add($"{keyspace} ({array.Count})");
        }
        return loaded;
    }

    /// <summary>Last write wins: a new sequence and the next revision generation.</summary>
    public StoredDocument Put(string keyspace, string id, JsonObject incoming)
    {
        var body = new JsonObject();
        foreach (var (key, value) in incoming)
        {
            if (!key.StartsWith('_'))
            {
                body[key] = value?.DeepClone();
            }
        }
        var deleted = incoming["_deleted"] is JsonValue d && d.TryGetValue<bool>(out var isDeleted) && isDeleted;
        var channels = incoming["_channels"] is JsonArray explicitChannels
            ? explicitChannels.Select(c => c?.ToString() ?? "").Where(c => c.Length > 0).ToArray()
            : DefaultChannels(keyspace, body);

        lock (_lock)
        {
            if (!_keyspaces.TryGetValue(keyspace, out var docs))
            {
                _keyspaces[keyspace] = docs = new Dictionary<string, StoredDocument>(StringComparer.Ordinal);
            }
            var generation = docs.TryGetValue(id, out var previous) ? Generation(previous.Rev) + 1 : 1;
            var json = body.ToJsonString();
            var hash = Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes($"{previous?.Rev}|{deleted}|{json}")));
            var stored = new StoredDocument
            {
                Id = id,
                Seq = ++_lastSeq,
                Rev = $"{generation}-{hash[..32]}",
                Deleted = deleted,
                Channels = channels,
                Body = body,
            };
            docs[id] = stored;
            return stored;
        }
    }

    public StoredDocument? Get(string keyspace, string id)
    {
        lock (_lock)
        {
            return _keyspaces.TryGetValue(keyspace, out var docs) && docs.TryGetValue(id, out var doc) ? doc : null;
        }
    }

    /// <summary>
    /// Documents of the keyspace with Seq &gt; since whose channels meet the requested ones ("*" or none = all),
    /// in sequence order. A since beyond the last sequence (the server restarted and lost pushed documents)
    /// is treated as 0, so the client receives everything again.
    /// </summary>
    public (List<StoredDocument> Results, long LastSeq, bool Reset) Changes(string keyspace, long since, IReadOnlyCollection<string> channels, int limit)
    {
        lock (_lock)
        {
            var reset = since > _lastSeq;
            if (reset)
            {
                since = 0;
            }
            var all = channels.Count == 0 || channels.Contains("*");
            var results = (_keyspaces.TryGetValue(keyspace, out var docs) ? docs.Values : Enumerable.Empty<StoredDocument>())
                .Where(doc => doc.Seq > since && (all || doc.Channels.Any(channels.Contains)))
                .OrderBy(doc => doc.Seq)
                .Take(limit > 0 ? limit : int.MaxValue)
                .ToList();
            return (results, results.Count > 0 ? results[^1].Seq : since, reset);
        }
    }

    public Dictionary<string, int> Counts()
    {
        lock (_lock)
        {
            return _keyspaces.ToDictionary(k => k.Key, k => k.Value.Count);
        }
    }

    /// <summary>
    /// Channels when the document names none: market.* → [marketId], buyer.* → ["{profileId}-{marketId}"],
    /// anything else (global.*) → []. A document missing the fields is in no channel (only "*" sees it).
    /// </summary>
    public static string[] DefaultChannels(string keyspace, JsonObject body)
    {
        var scope = keyspace.Split('.')[1];
        var marketId = Scalar(body["marketId"]);
        var profileId = Scalar(body["profileId"]);
        return scope switch
        {
            "market" when marketId is not null => [marketId],
            "buyer" when marketId is not null && profileId is not null => [$"{profileId}-{marketId}"],
            _ => [],
        };
    }

    private static string? Scalar(JsonNode? node) => node is JsonValue value
        ? value.GetValueKind() switch
        {
            JsonValueKind.String => value.GetValue<string>(),
            JsonValueKind.Number => value.ToJsonString(),
            _ => null,
        }
        : null;

    private static int Generation(string rev) => int.TryParse(rev.Split('-')[0], out var gen) ? gen : 0;
}

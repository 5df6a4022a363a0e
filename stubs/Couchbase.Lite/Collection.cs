// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Security.Cryptography;
using System.Text.Json;

namespace Couchbase.Lite;

/// <summary>How Save treats a concurrent change: the stand-in always lets the last write win.</summary>
public enum ConcurrencyControl
{
    LastWriteWins
}

public sealed class CollectionChangedEventArgs : EventArgs
{
    internal CollectionChangedEventArgs(Collection collection, IReadOnlyList<string> documentIds)
    {
        Collection = collection;
        DocumentIDs = documentIds;
    }

    public Collection Collection { get; }

    public Database Database => Collection.Database;

    public IReadOnlyList<string> DocumentIDs { get; }
}

/// <summary>One stored revision of a document; replaced, never changed in place.</summary>
internal sealed record DocumentRecord(
    string Id,
    string Rev,
    long Seq,
    bool Deleted,
    bool Local,
    string? RemoteRev,
    Dictionary<string, object?> Body)
{
    public static DocumentRecord FromJson(string id, JsonElement json) => new(
        id,
        json.GetProperty("rev").GetString() ?? "1-",
        json.GetProperty("seq").GetInt64(),
        json.TryGetProperty("deleted", out var deleted) && deleted.GetBoolean(),
        json.TryGetProperty("origin", out var origin) && origin.GetString() == "local",
        json.TryGetProperty("remoteRev", out var remoteRev) ? remoteRev.GetString() : null,
        Values.Read(json.GetProperty("body")) as Dictionary<string, object?> ?? []);

    public void WriteJson(Utf8JsonWriter writer)
    {
        writer.WriteStartObject();
        writer.WriteString("rev", Rev);
        writer.WriteNumber("seq", Seq);
        writer.WriteBoolean("deleted", Deleted);
        writer.WriteString("origin", Local ? "local" : "remote");
        if (RemoteRev is not null)
        {
            writer.WriteString("remoteRev", RemoteRev);
        }
        writer.WritePropertyName("body");
        Values.Write(writer, Body);
        writer.WriteEndObject();
    }

    public static string NextRev(DocumentRecord? previous, Dictionary<string, object?> body)
    {
        var generation = 1;
        if (previous is not null && int.TryParse(previous.Rev.AsSpan(0, Math.Max(previous.Rev.IndexOf('-'), 0)), out var g))
        {
            generation = g + 1;
        }
        return $"{generation}-{Convert.ToHexStringLower(SHA1.HashData(Values.ToJsonBytes(body)))}";
    }
}

/// <summary>A document change received from the server.</summary>
internal sealed record RemoteChange(string Id, string Rev, bool Deleted, Dictionary<string, object?> Body);

/// <summary>A named set of documents inside a scope.</summary>
public sealed class Collection
{
    private readonly ListenerSet<CollectionChangedEventArgs> _listeners = new();
    private readonly List<string> _indexes = [];

    internal Collection(string name, Scope scope, Database database)
    {
        Name = name;
        Scope = scope;
        Database = database;
    }

    public string Name { get; }

    public Scope Scope { get; }

    internal Database Database { get; }

    /// <summary>"scope.name".</summary>
    public string FullName => $"{Scope.Name}.{Name}";

    /// <summary>Documents by id, tombstones included; guarded by Database.Sync.</summary>
    internal Dictionary<string, DocumentRecord> Records { get; } = [];

    /// <summary>Raised synchronously (under the database lock) after a committed change; live queries use it.</summary>
    internal event Action? ContentChanged;

    public Document? GetDocument(string id)
    {
        lock (Database.Sync)
        {
            Database.EnsureOpen();
            if (!Records.TryGetValue(id, out var record) || record.Deleted)
            {
                return null;
            }
            return new Document(id, this);
        }
    }

    /// <summary>Saves the whole body; a null or empty id becomes "-" + a new GUID, written back to the document.</summary>
    public bool Save(MutableDocument document, ConcurrencyControl concurrencyControl)
    {
        ArgumentNullException.ThrowIfNull(document);
        lock (Database.Sync)
        {
            Database.EnsureOpen();
            var body = (Dictionary<string, object?>)Values.ToInternal(document.Data, Database)!;
            var id = string.IsNullOrEmpty(document.Id) ? "-" + Guid.NewGuid().ToString("N") : document.Id;
            Records.TryGetValue(id, out var existing);
            var record = new DocumentRecord(id, DocumentRecord.NextRev(existing, body), Database.NextSequence(),
                Deleted: false, Local: true, existing?.RemoteRev, body);
            Records[id] = record;
            document.Id = id;
            document.Collection = this;
            Database.Changed(this, [id]);
            return true;
        }
    }

    /// <summary>Removes the document locally without a trace (nothing is replicated).</summary>
    public void Purge(Document document)
    {
        ArgumentNullException.ThrowIfNull(document);
        lock (Database.Sync)
        {
            Database.EnsureOpen();
            if (!Records.Remove(document.Id))
            {
                throw new CouchbaseLiteException(CouchbaseLiteError.NotFound, $"Document {document.Id} not found in {FullName}.");
            }
            Database.Changed(this, [document.Id]);
        }
    }

    /// <summary>Indexes only speed up real queries; the stand-in records the name.</summary>
    public void CreateIndex(string name, Query.IValueIndex index)
    {
        ArgumentException.ThrowIfNullOrEmpty(name);
        ArgumentNullException.ThrowIfNull(index);
        lock (_indexes)
        {
            if (!_indexes.Contains(name))
            {
                _indexes.Add(name);
            }
        }
    }

    public ListenerToken AddChangeListener(EventHandler<CollectionChangedEventArgs> handler) =>
        _listeners.Add(handler, null, out _);

    public void RemoveChangeListener(ListenerToken token) => token.Remove();

    public override string ToString() => $"Collection[{Database.Name}.{FullName}]";

    internal void RaiseChanged(IReadOnlyList<string> documentIds)
    {
        ContentChanged?.Invoke();
        _listeners.Raise(this, new CollectionChangedEventArgs(this, documentIds));
    }

    /// <summary>Live documents, for a query to read without holding the lock.</summary>
    internal List<DocumentRecord> Snapshot()
    {
        lock (Database.Sync)
        {
            return [.. Records.Values.Where(r => !r.Deleted)];
        }
    }

    /// <summary>
    /// Stores documents pulled from the server (last write wins), skipping ones already at that revision and
    /// local writes made after <paramref name="pushedSequence"/>, which are still to be pushed. Returns the count stored.
    /// </summary>
    internal int ApplyRemote(IReadOnlyList<RemoteChange> changes, long pushedSequence)
    {
        lock (Database.Sync)
        {
            Database.EnsureOpen();
            var applied = new List<string>();
            foreach (var change in changes)
            {
                if (Records.TryGetValue(change.Id, out var existing) &&
                    (existing.RemoteRev == change.Rev || (existing.Local && existing.Seq > pushedSequence)))
                {
                    continue;
                }
                Records[change.Id] = new DocumentRecord(change.Id, change.Rev, Database.NextSequence(), change.Deleted,
                    Local: false, change.Rev, change.Deleted ? [] : change.Body);
                applied.Add(change.Id);
            }
            if (applied.Count > 0)
            {
                Database.Changed(this, applied);
            }
            return applied.Count;
        }
    }

    /// <summary>Local writes after <paramref name="afterSequence"/>, and the database's last sequence.</summary>
    internal List<DocumentRecord> PendingPush(long afterSequence, out long upToSequence)
    {
        lock (Database.Sync)
        {
            upToSequence = Records.Values.Select(r => r.Seq).DefaultIfEmpty(afterSequence).Max();
            return [.. Records.Values.Where(r => r.Local && !r.Deleted && r.Seq > afterSequence).OrderBy(r => r.Seq)];
        }
    }

    /// <summary>Remembers the server's revision of a pushed document so the pull does not bring it back.</summary>
    internal void MarkPushed(DocumentRecord pushed, string remoteRev)
    {
        lock (Database.Sync)
        {
            if (Records.TryGetValue(pushed.Id, out var current) && current.Seq == pushed.Seq)
            {
                Records[pushed.Id] = current with { RemoteRev = remoteRev };
            }
        }
    }
}

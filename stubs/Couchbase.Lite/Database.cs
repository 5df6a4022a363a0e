// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Security.Cryptography;
using System.Text.Json;
using Couchbase.Lite.DI;
using Couchbase.Lite.Logging;

namespace Couchbase.Lite;

public sealed class DatabaseConfiguration
{
    /// <summary>Folder holding {Name}.cblite2; the default directory when null.</summary>
    public string? Directory { get; set; }
}

public sealed class Scope
{
    internal Scope(string name, Database database)
    {
        Name = name;
        Database = database;
    }

    public string Name { get; }

    internal Database Database { get; }
}

/// <summary>
/// A database of scopes and collections, held in memory and written through to
/// {Directory}/{Name}.cblite2/db.json (blob bytes in Attachments/) after every change, once per InBatch.
/// </summary>
public sealed class Database
{
    internal const string DefaultScopeName = "_default";

    private readonly Dictionary<string, Collection> _collections = [];
    private readonly Dictionary<string, Scope> _scopes = [];
    private readonly Dictionary<Collection, HashSet<string>> _pendingChanges = [];
    private readonly Dictionary<string, long> _checkpoints = [];
    private long _lastSequence;
    private int _batchDepth;
    private bool _closed;

    public Database(string name, DatabaseConfiguration? configuration = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(name);
        Name = name;
        var directory = configuration?.Directory;
        if (string.IsNullOrEmpty(directory))
        {
            directory = Service.GetInstance<IDefaultDirectoryResolver>()?.DefaultDirectory()
                        ?? throw new CouchbaseLiteException(CouchbaseLiteError.InvalidParameter, "No database directory.");
        }
        // Couchbase Lite keeps its data in a SQLite file inside this folder; this stub reads and
        // writes db.json there instead, so a folder made by one cannot be opened by the other.
        Path = System.IO.Path.Combine(directory, name + ".cblite2");
        System.IO.Directory.CreateDirectory(Path);
        Load();
        Log.Write(LogLevel.Info, LogDomain.Database, $"Opened database {name} at {Path}");
    }

    public string Name { get; }

    /// <summary>The database's folder.</summary>
    internal string Path { get; }

    internal object Sync { get; } = new();

    private string FilePath => System.IO.Path.Combine(Path, "db.json");

    private string BlobDirectory => System.IO.Path.Combine(Path, "Attachments");

    /// <summary>Returns the collection, creating it if needed.</summary>
    public Collection CreateCollection(string name, string? scope = null)
    {
        // Only a null or empty name is rejected here, and the scope name is not checked at all;
        // Couchbase Lite also throws for names outside its allowed characters or length.
        ArgumentException.ThrowIfNullOrEmpty(name);
        lock (Sync)
        {
            EnsureOpen();
            var collection = GetOrAdd(scope ?? DefaultScopeName, name);
            Save();
            return collection;
        }
    }

    /// <summary>The collection, or null when it does not exist or the database is closed.</summary>
    public Collection? GetCollection(string name, string? scope = null)
    {
        lock (Sync)
        {
            return _closed ? null : _collections.GetValueOrDefault($"{scope ?? DefaultScopeName}.{name}");
        }
    }

    /// <summary>
    /// Runs the action as one transaction: other writers wait, the file is written once and change listeners
    /// hear of it once at the end. If the action throws, its changes are rolled back.
    /// </summary>
    public void InBatch(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        lock (Sync)
        {
            EnsureOpen();
            var snapshot = _batchDepth == 0 ? TakeSnapshot() : null;
            _batchDepth++;
            try
            {
                action();
            }
            catch
            {
                if (snapshot is not null)
                {
                    RestoreSnapshot(snapshot);
                }
                throw;
            }
            finally
            {
                _batchDepth--;
                if (_batchDepth == 0)
                {
                    CommitPending();
                }
            }
        }
    }

    public void Close()
    {
        lock (Sync)
        {
            if (_closed)
            {
                return;
            }
            Save();
            _closed = true;
        }
        Log.Write(LogLevel.Info, LogDomain.Database, $"Closed database {Name}");
    }

    // ---- internals for Collection and Replicator (callers hold Sync)

    internal void EnsureOpen()
    {
        if (_closed)
        {
            throw new CouchbaseLiteException(CouchbaseLiteError.NotOpen, $"Database {Name} is closed.");
        }
    }

    internal long NextSequence() => ++_lastSequence;

    internal void Changed(Collection collection, IEnumerable<string> documentIds)
    {
        if (!_pendingChanges.TryGetValue(collection, out var ids))
        {
            _pendingChanges[collection] = ids = [];
        }
        ids.UnionWith(documentIds);
        if (_batchDepth == 0)
        {
            CommitPending();
        }
    }

    internal long GetCheckpoint(string key)
    {
        lock (Sync) return _checkpoints.GetValueOrDefault(key);
    }

    internal void SetCheckpoint(string key, long value)
    {
        lock (Sync)
        {
            _checkpoints[key] = value;
            if (!_closed)
            {
                Save();
            }
        }
    }

    internal void WriteBlob(Blob blob)
    {
        var content = blob.Content;
        if (content is null)
        {
            return;
        }
        var path = BlobPath(blob.Digest);
        if (!File.Exists(path))
        {
            System.IO.Directory.CreateDirectory(BlobDirectory);
            File.WriteAllBytes(path, content);
        }
    }

    internal byte[]? ReadBlob(string digest)
    {
        var path = BlobPath(digest);
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    private string BlobPath(string digest) =>
        System.IO.Path.Combine(BlobDirectory, Convert.ToHexStringLower(SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(digest))) + ".blob");

    private Collection GetOrAdd(string scopeName, string name)
    {
        var key = $"{scopeName}.{name}";
        if (!_collections.TryGetValue(key, out var collection))
        {
            if (!_scopes.TryGetValue(scopeName, out var scope))
            {
                _scopes[scopeName] = scope = new Scope(scopeName, this);
            }
            _collections[key] = collection = new Collection(name, scope, this);
        }
        return collection;
    }

    private void CommitPending()
    {
        if (_pendingChanges.Count == 0)
        {
            return;
        }
        Save();
        foreach (var (collection, ids) in _pendingChanges)
        {
            collection.RaiseChanged([.. ids]);
        }
        _pendingChanges.Clear();
    }

    private Dictionary<Collection, Dictionary<string, DocumentRecord>> TakeSnapshot() =>
        _collections.Values.ToDictionary(c => c, c => new Dictionary<string, DocumentRecord>(c.Records));

    private void RestoreSnapshot(Dictionary<Collection, Dictionary<string, DocumentRecord>> snapshot)
    {
        foreach (var (collection, records) in snapshot)
        {
            collection.Records.Clear();
            foreach (var (id, record) in records)
            {
                collection.Records[id] = record;
            }
        }
        _pendingChanges.Clear();
    }

    // ---- persistence

    private void Load()
    {
        if (!File.Exists(FilePath))
        {
            return;
        }
        using var json = JsonDocument.Parse(File.ReadAllBytes(FilePath));
        var root = json.RootElement;
        _lastSequence = root.TryGetProperty("lastSeq", out var seq) ? seq.GetInt64() : 0;
        if (root.TryGetProperty("collections", out var collections))
        {
            foreach (var collectionJson in collections.EnumerateObject())
            {
                var dot = collectionJson.Name.IndexOf('.');
                var collection = GetOrAdd(collectionJson.Name[..dot], collectionJson.Name[(dot + 1)..]);
                foreach (var doc in collectionJson.Value.EnumerateObject())
                {
                    var record = DocumentRecord.FromJson(doc.Name, doc.Value);
                    collection.Records[doc.Name] = record;
                }
            }
        }
        if (root.TryGetProperty("checkpoints", out var checkpoints))
        {
            foreach (var checkpoint in checkpoints.EnumerateObject())
            {
                _checkpoints[checkpoint.Name] = checkpoint.Value.GetInt64();
            }
        }
    }

    private void Save()
    {
        var temp = FilePath + ".tmp";
        using (var stream = File.Create(temp))
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
        {
            writer.WriteStartObject();
            writer.WriteNumber("lastSeq", _lastSequence);
            writer.WriteStartObject("collections");
            foreach (var collection in _collections.Values)
            {
                writer.WriteStartObject(collection.FullName);
                foreach (var record in collection.Records.Values)
                {
                    writer.WritePropertyName(record.Id);
                    record.WriteJson(writer);
                }
                writer.WriteEndObject();
            }
            writer.WriteEndObject();
            writer.WriteStartObject("checkpoints");
            foreach (var (key, value) in _checkpoints)
            {
                writer.WriteNumber(key, value);
            }
            writer.WriteEndObject();
            writer.WriteEndObject();
        }
        File.Move(temp, FilePath, overwrite: true);
    }
}

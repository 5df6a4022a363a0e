// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

namespace Couchbase.Lite.Sync;

/// <summary>
/// HTTP side of the replicator against the (stand-in) Sync Gateway REST API:
/// GET {base}/ (probe), GET /{db}.{scope}.{collection}/_changes?since=&amp;include_docs=true&amp;channels=,
/// PUT /{db}.{scope}.{collection}/{docid}. Blobs travel inline as base64 "data".
/// </summary>
internal sealed class RestClient : IDisposable
{
    private readonly HttpClient _http;
    private readonly ReplicatorConfiguration _config;
    private readonly string _root;
    private readonly string _database;

    public RestClient(ReplicatorConfiguration config)
    {
        _config = config;
        var url = (config.Target as URLEndpoint ?? throw new ArgumentException("Only URLEndpoint targets are supported.")).Url;
        var builder = new UriBuilder(url) { Port = url.IsDefaultPort ? -1 : url.Port };
        // The scheme, host and port of the target can be replaced through the CBL_STUB_ENDPOINT
        // environment variable, which only this stub reads and Couchbase Lite does not.
        var overrideUrl = Environment.GetEnvironmentVariable("CBL_STUB_ENDPOINT");
        if (!string.IsNullOrEmpty(overrideUrl) && Uri.TryCreate(overrideUrl, UriKind.Absolute, out var target))
        {
            builder.Scheme = target.Scheme;
            builder.Host = target.Host;
            builder.Port = target.IsDefaultPort ? -1 : target.Port;
        }
        // ws and wss are sent as http and https because this stub makes plain HTTP calls instead
        // of opening the WebSocket connection that Couchbase Lite uses.
        builder.Scheme = builder.Scheme switch
        {
            "ws" => "http",
            "wss" => "https",
            var scheme => scheme
        };
        var path = builder.Path.TrimEnd('/');
        var slash = path.LastIndexOf('/');
        _database = Uri.UnescapeDataString(path[(slash + 1)..]);
        builder.Path = path[..(slash + 1)];
        builder.Query = "";
        _root = builder.Uri.ToString().TrimEnd('/') + "/";

        var handler = new HttpClientHandler();
        if (config.PinnedServerCertificate is { } pinned)
        {
            handler.ServerCertificateCustomValidationCallback = (_, certificate, _, _) =>
                certificate is not null && certificate.RawData.AsSpan().SequenceEqual(pinned.RawData);
        }
        _http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
    }

    /// <summary>The database URL the requests go to, e.g. http://127.0.0.1:4984/oblador.</summary>
    public string BaseUrl => _root + Uri.EscapeDataString(_database);

    public string Keyspace(Collection collection) => $"{_database}.{collection.Scope.Name}.{collection.Name}";

    public async Task ProbeAsync(CancellationToken cancellationToken)
    {
        using var response = await SendAsync(HttpMethod.Get, BaseUrl + "/", null, cancellationToken);
    }

    public async Task<(List<RemoteChange> Changes, long LastSeq)> GetChangesAsync(
        Collection collection, long since, IList<string>? channels, CancellationToken cancellationToken)
    {
        var url = $"{_root}{Uri.EscapeDataString(Keyspace(collection))}/_changes?since={since}&include_docs=true";
        if (channels is { Count: > 0 } && !channels.Contains("*"))
        {
            url += "&channels=" + string.Join(",", channels.Select(Uri.EscapeDataString));
        }
        using var response = await SendAsync(HttpMethod.Get, url, null, cancellationToken);
        using var json = JsonDocument.Parse(await response.Content.ReadAsByteArrayAsync(cancellationToken));
        var changes = new List<RemoteChange>();
        var lastSeq = since;
        foreach (var item in json.RootElement.GetProperty("results").EnumerateArray())
        {
            var id = item.GetProperty("id").GetString() ?? "";
            var rev = item.TryGetProperty("rev", out var r) ? r.GetString() ?? "" : "";
            var deleted = item.TryGetProperty("deleted", out var d) && d.ValueKind == JsonValueKind.True;
            var body = item.TryGetProperty("doc", out var doc) && Values.Read(doc) is Dictionary<string, object?> b ? b : [];
            foreach (var reserved in (string[])["_id", "_rev", "_deleted", "_revisions", "_attachments"])
            {
                body.Remove(reserved);
            }
            changes.Add(new RemoteChange(id, rev, deleted, (Dictionary<string, object?>)ExtractBlobs(body, collection.Database)!));
            if (item.TryGetProperty("seq", out var seq) && seq.ValueKind == JsonValueKind.Number)
            {
                lastSeq = Math.Max(lastSeq, seq.GetInt64());
            }
        }
        if (json.RootElement.TryGetProperty("last_seq", out var last) && last.ValueKind == JsonValueKind.Number)
        {
            // The server's word wins, also when it went back (a restarted server sends from 0 again).
            lastSeq = last.GetInt64();
        }
        return (changes, lastSeq);
    }

    /// <summary>Uploads one document; returns the server's revision.</summary>
    public async Task<string> PutAsync(Collection collection, string id, Dictionary<string, object?> body, CancellationToken cancellationToken)
    {
        var url = $"{_root}{Uri.EscapeDataString(Keyspace(collection))}/{Uri.EscapeDataString(id)}";
        // Blob bytes go out inside the document body as base64 here, while the Couchbase Lite
        // replicator transfers blobs to Sync Gateway as separate attachments.
        var content = new ByteArrayContent(Values.ToJsonBytes(InlineBlobs(body, collection.Database)));
        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
        using var response = await SendAsync(HttpMethod.Put, url, content, cancellationToken);
        using var json = JsonDocument.Parse(await response.Content.ReadAsByteArrayAsync(cancellationToken));
        return json.RootElement.TryGetProperty("rev", out var rev) ? rev.GetString() ?? "" : "";
    }

    public void Dispose() => _http.Dispose();

    /// <summary>Transient errors are retried; the others stop the replicator.</summary>
    public static bool IsTransient(Exception error) => error switch
    {
        CouchbaseNetworkException => true,
        CouchbaseLiteException e => e.Error is CouchbaseLiteError.HTTPInternalServerError or CouchbaseLiteError.HTTPServiceUnavailable,
        _ => false
    };

    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, HttpContent? content, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, url) { Content = content };
        _config.Authenticator?.Apply(request);
        foreach (var (name, value) in _config.Headers)
        {
            request.Headers.Remove(name);
            request.Headers.TryAddWithoutValidation(name, value);
        }
        HttpResponseMessage response;
        try
        {
            response = await _http.SendAsync(request, cancellationToken);
        }
        catch (HttpRequestException e)
        {
            throw MapNetworkError(e, url);
        }
        catch (TaskCanceledException e) when (!cancellationToken.IsCancellationRequested)
        {
            throw new CouchbaseNetworkException(CouchbaseLiteError.Timeout, $"Request to {url} timed out.", e);
        }
        if (response.IsSuccessStatusCode)
        {
            return response;
        }
        var status = response.StatusCode;
        response.Dispose();
        var error = status switch
        {
            HttpStatusCode.Unauthorized => CouchbaseLiteError.HTTPAuthRequired,
            HttpStatusCode.Forbidden => CouchbaseLiteError.HTTPForbidden,
            HttpStatusCode.NotFound => CouchbaseLiteError.HTTPNotFound,
            HttpStatusCode.ServiceUnavailable or HttpStatusCode.BadGateway or HttpStatusCode.GatewayTimeout => CouchbaseLiteError.HTTPServiceUnavailable,
            >= HttpStatusCode.InternalServerError => CouchbaseLiteError.HTTPInternalServerError,
            _ => CouchbaseLiteError.RemoteError
        };
        throw new CouchbaseLiteException(error, $"{method} {url} answered {(int)status} {status}.");
    }

    private static CouchbaseNetworkException MapNetworkError(HttpRequestException e, string url)
    {
        Exception? inner = e;
        while (inner is not null and not SocketException)
        {
            inner = inner.InnerException;
        }
        var error = (inner as SocketException)?.SocketErrorCode switch
        {
            SocketError.HostNotFound or SocketError.NoData or SocketError.TryAgain => CouchbaseLiteError.UnknownHost,
            SocketError.ConnectionRefused => CouchbaseLiteError.ConnectionRefused,
            SocketError.TimedOut => CouchbaseLiteError.Timeout,
            _ when e.HttpRequestError == HttpRequestError.NameResolutionError => CouchbaseLiteError.UnknownHost,
            _ => CouchbaseLiteError.NetworkReset
        };
        return new CouchbaseNetworkException(error, $"Cannot reach {url}: {e.Message}", e);
    }

    /// <summary>Stored blob references get their bytes as base64 "data".</summary>
    private static object? InlineBlobs(object? value, Database database) => value switch
    {
        Dictionary<string, object?> d when Blob.IsBlob(d) =>
            database.ReadBlob(d.GetValueOrDefault("digest") as string ?? "") is { } bytes
                ? new Dictionary<string, object?>(d) { ["data"] = Convert.ToBase64String(bytes) }
                : d,
        Dictionary<string, object?> d => d.ToDictionary(kv => kv.Key, kv => InlineBlobs(kv.Value, database)),
        List<object?> l => l.Select(item => InlineBlobs(item, database)).ToList(),
        _ => value
    };

    /// <summary>Inline blob bytes go to the blob store; the document keeps the reference.</summary>
    private static object? ExtractBlobs(object? value, Database database)
    {
        switch (value)
        {
            case Dictionary<string, object?> d when Blob.IsBlob(d):
                if (d.GetValueOrDefault("data") is not string data)
                {
                    return d;
                }
                var blob = new Blob(d.GetValueOrDefault("content_type") as string ?? "application/octet-stream", Convert.FromBase64String(data));
                database.WriteBlob(blob);
                return blob.ToProperties();
            case Dictionary<string, object?> d:
                return d.ToDictionary(kv => kv.Key, kv => ExtractBlobs(kv.Value, database));
            case List<object?> l:
                return l.Select(item => ExtractBlobs(item, database)).ToList();
            default:
                return value;
        }
    }
}

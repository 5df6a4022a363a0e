// Stand-in for the outside servers the OblaDor app talks to (Couchbase Sync Gateway, product-data API,
// image host, telemetry ingestion), written for this app's tests and host. Not any of the real services.
//
// One HTTP server on 127.0.0.1. Routes (README.md beside this file has the details):
//   Sync Gateway   GET /{db}/ · GET /{db}.{scope}.{collection}/_changes · PUT|GET /{db}.{scope}.{collection}/{docid}
//   Product data   POST /api/RetrieveProductData (header x-functions-key)
//   Images         GET|HEAD /images/{name}
//   Telemetry      POST /v2/track, /v2.1/track; /QuickPulseService.svc/*, /api/QuickPulseService.svc/*
// Every request is logged to stdout in one line.

using System.Diagnostics;
using System.IO.Compression;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using StandInServer;

// Runs one loopback HTTP server that imitates Sync Gateway, the product-data API, an image host
// and telemetry ingestion, backed by a SyncGatewayStore and an in-memory product list. The server
// starts listening before any data is loaded: a middleware holds every request on the ready task,
// logs it once it finishes, and turns an exception into a 500. The actual port is known only after
// StartAsync. At that point {base} and the placeholders from placeholders.json and --set are
// substituted into the seed files, the store and products are loaded, and ready is released. Exit
// codes are 2 for bad options or a missing folder, 4 when the port cannot be bound, and 3 for bad
// seed data.
var options = Options.Parse(args);
if (options is null)
{
    return args.Any(a => a is "--help" or "-h") ? 0 : 2;
}
if (!Directory.Exists(options.DataFolder))
{
    Console.Error.WriteLine($"StandInServer: data folder not found: {options.DataFolder}");
    return 2;
}

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = [], ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.Logging.AddSimpleConsole(o => o.SingleLine = true).SetMinimumLevel(LogLevel.Warning)
    .AddFilter("Microsoft.Extensions.Hosting", LogLevel.None);
builder.WebHost.UseUrls($"http://127.0.0.1:{options.Port}");
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping);
var app = builder.Build();

var store = new SyncGatewayStore(options.Database);
var products = new List<JsonObject>();
var ready = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

// One line per request; requests wait until the seed is loaded.
app.Use(async (ctx, next) =>
{
    await ready.Task;
    var watch = Stopwatch.StartNew();
    try
    {
        await next();
    }
    catch (Exception ex)
    {
        ctx.Response.StatusCode = 500;
        ctx.Items["note"] = $"error: {ex.GetType().Name}: {ex.Message}";
    }
    var note = ctx.Items.TryGetValue("note", out var n) ? " " + n : "";
    Console.WriteLine($"{DateTime.UtcNow:HH:mm:ss.fff} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode} {watch.ElapsedMilliseconds}ms{note}");
});

// ---- Sync Gateway -------------------------------------------------------------------------------

IResult? Unauthorized(HttpContext ctx)
{
    var header = ctx.Request.Headers.Authorization.ToString();
    bool ok;
    if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        string decoded;
        try { decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim())); }
        catch (FormatException) { decoded = ""; }
        ok = decoded == $"{options.User}:{options.Password}";
    }
    else if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
    {
        var token = header[7..].Trim();
        ok = options.Bearer is null ? token.Length > 0 : token == options.Bearer;
    }
    else
    {
        ok = false;
    }
    if (ok)
    {
        return null;
    }
    ctx.Items["note"] = header.Length == 0 ? "no credentials" : "wrong credentials";
    ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"Couchbase Sync Gateway\"";
    return Results.Json(new { error = "Unauthorized", reason = "Login required" }, statusCode: 401);
}

bool IsKeyspace(string keyspace)
{
    var parts = keyspace.Split('.');
    return parts.Length == 3 && parts[0] == options.Database && parts[1].Length > 0 && parts[2].Length > 0;
}

IResult NotFound(string reason) => Results.Json(new { error = "not_found", reason }, statusCode: 404);

app.MapGet("/", () => Results.Json(new
{
    couchdb = "Welcome",
    server = "StandInServer",
    db = options.Database,
    last_seq = store.LastSeq,
    keyspaces = store.Counts(),
    products = products.Count,
}));

// Connectivity probe: GET /{db}/ (also a keyspace: GET /{db}.{scope}.{collection}/).
app.MapGet("/{db}", (HttpContext ctx, string db) =>
{
    if (db != options.Database && !IsKeyspace(db))
    {
        return NotFound("no such database");
    }
    if (Unauthorized(ctx) is { } denied)
    {
        return denied;
    }
    return Results.Json(new { db_name = options.Database, update_seq = store.LastSeq, state = "Online" });
});

app.MapGet("/{keyspace}/_changes", (HttpContext ctx, string keyspace) =>
{
    if (!IsKeyspace(keyspace))
    {
        return NotFound("no such keyspace");
    }
    if (Unauthorized(ctx) is { } denied)
    {
        return denied;
    }
    var query = ctx.Request.Query;
    long since = 0;
    if (query.TryGetValue("since", out var sinceText) && !long.TryParse(sinceText, out since))
    {
        return Results.Json(new { error = "bad_request", reason = "since must be an integer sequence" }, statusCode: 400);
    }
    var includeDocs = string.Equals(query["include_docs"], "true", StringComparison.OrdinalIgnoreCase);
    var channels = query["channels"].SelectMany(c => (c ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        .ToHashSet(StringComparer.Ordinal);
    var limit = int.TryParse(query["limit"], out var l) ? l : 0;

    var (docs, lastSeq, reset) = store.Changes(keyspace, since, channels, limit);
    var results = new JsonArray();
    foreach (var doc in docs)
    {
        // Real Sync Gateway lists each change's revision as changes: [{rev}] and includes deleted
        // only when it is true; this stub sends a flat rev and always sends deleted.
        var entry = new JsonObject { ["seq"] = doc.Seq, ["id"] = doc.Id, ["rev"] = doc.Rev, ["deleted"] = doc.Deleted };
        if (includeDocs)
        {
            entry["doc"] = doc.Body.DeepClone();
        }
        results.Add(entry);
    }
    ctx.Items["note"] = $"results={docs.Count} last_seq={lastSeq}{(reset ? " (since beyond last sequence: sent from 0)" : "")}";
    return Results.Text(new JsonObject { ["results"] = results, ["last_seq"] = lastSeq }.ToJsonString(json), "application/json");
});

app.MapPut("/{keyspace}/{docid}", async (HttpContext ctx, string keyspace, string docid) =>
{
    if (!IsKeyspace(keyspace))
    {
        return NotFound("no such keyspace");
    }
    if (Unauthorized(ctx) is { } denied)
    {
        return denied;
    }
    JsonObject? body;
    try
    {
        body = await JsonNode.ParseAsync(ctx.Request.Body) as JsonObject;
    }
    catch (JsonException)
    {
        body = null;
    }
    if (body is null)
    {
        return Results.Json(new { error = "bad_request", reason = "the body must be a JSON object" }, statusCode: 400);
    }
    // Sync Gateway rejects an update whose _rev is missing or not the current revision with 409
    // Conflict; this stub ignores _rev and always stores a new revision, so the last write wins.
    var stored = store.Put(keyspace, docid, body);
    ctx.Items["note"] = $"rev={stored.Rev} seq={stored.Seq} channels=[{string.Join(',', stored.Channels)}]";
    // The server's photo processing: once a photo and the blob photo that names it (photo_id) are both here, the
    // photo gets the blob's id and a url (the blob, served under /images/) as a new revision for its buyer channel.
    var (photos, blobs) = ($"{options.Database}.buyer.photos", $"{options.Database}.buyer.blobPhotos");
    var photoId = keyspace == blobs ? body["photo_id"]?.ToString() : keyspace == photos ? docid : null;
    if (photoId is not null && store.Get(photos, photoId) is { Deleted: false } photo && string.IsNullOrEmpty(photo.Body["url"]?.ToString())
        && store.Changes(blobs, 0, [], 0).Results.LastOrDefault(b => b.Body["photo_id"]?.ToString() == photoId) is { } blob)
    {
        var processed = (JsonObject)photo.Body.DeepClone();
        processed["blobPhoto_id"] = blob.Id;
        processed["url"] = $"{ctx.Request.Scheme}://{ctx.Request.Host}/images/{blob.Id}.jpg";
        ctx.Items["note"] += $"; photo {photoId} processed: rev={store.Put(photos, photoId, processed).Rev}";
    }
    return Results.Json(new { ok = true, id = stored.Id, rev = stored.Rev, seq = stored.Seq }, statusCode: 201);
});

// Not used by the replicator; lets tests read back what was pushed.
app.MapGet("/{keyspace}/{docid}", (HttpContext ctx, string keyspace, string docid) =>
{
    if (!IsKeyspace(keyspace))
    {
        return NotFound("no such keyspace");
    }
    if (Unauthorized(ctx) is { } denied)
    {
        return denied;
    }
    // Sync Gateway answers a GET on a deleted document with 404; this stub returns the tombstone's
    // body with _deleted set to true.
    if (store.Get(keyspace, docid) is not { } doc)
    {
        return NotFound("missing");
    }
    var body = (JsonObject)doc.Body.DeepClone();
    body["_id"] = doc.Id;
    body["_rev"] = doc.Rev;
    body["_channels"] = new JsonArray(doc.Channels.Select(c => (JsonNode?)c).ToArray());
    if (doc.Deleted)
    {
        body["_deleted"] = true;
    }
    return Results.Text(body.ToJsonString(json), "application/json");
});

// ---- Product-data API ---------------------------------------------------------------------------

app.MapPost("/api/RetrieveProductData", async (HttpContext ctx) =>
{
    if (ctx.Request.Headers["x-functions-key"].ToString() != options.FunctionKey)
    {
        ctx.Items["note"] = "wrong or missing x-functions-key";
        return Results.Json(new { error = "Unauthorized" }, statusCode: 401);
    }
    JsonObject? request;
    try
    {
        request = await JsonNode.ParseAsync(ctx.Request.Body) as JsonObject;
    }
    catch (JsonException)
    {
        request = null;
    }
    string? Field(string name) => request?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value?.ToString();
    var sku = Field("productSku");
    var exhibitorCrmId = Field("exhibitorCrmId");
    var channelId = Field("channelId");
    if (string.IsNullOrWhiteSpace(sku))
    {
        ctx.Items["note"] = request is null ? "body is not a JSON object" : "no productSku";
        return Results.Json(new { error = "productSku is required" }, statusCode: 400);
    }
    var found = products.FirstOrDefault(p =>
        string.Equals(p["productSku"]?.ToString(), sku, StringComparison.OrdinalIgnoreCase)
        && (string.IsNullOrEmpty(exhibitorCrmId) || p["exhibitorCrmId"] is null
            || string.Equals(p["exhibitorCrmId"]!.ToString(), exhibitorCrmId, StringComparison.OrdinalIgnoreCase)));
    ctx.Items["note"] = $"sku={sku} exhibitorCrmId={exhibitorCrmId} channelId={channelId} {(found is null ? "not found" : "found")}";
    if (found is null)
    {
        return Results.Json(new { error = "Product not found" }, statusCode: 404);
    }
    var response = new JsonArray(new JsonObject
    {
        ["productSku"] = found["productSku"]?.DeepClone(),
        ["name"] = found["name"]?.DeepClone(),
        ["description"] = found["description"]?.DeepClone(),
        ["productImages"] = found["productImages"]?.DeepClone() ?? new JsonArray(),
    });
    return Results.Text(response.ToJsonString(json), "application/json");
});

// ---- Images -------------------------------------------------------------------------------------

app.MapMethods("/images/{name}", ["GET", "HEAD"], (string name) =>
{
    var path = Path.Combine(options.DataFolder, "images", name);
    // A processed photo's url names its blob photo: "{blob id}.jpg" serves the bytes pushed in its "blob".
    if (name.EndsWith(".jpg") && store.Get($"{options.Database}.buyer.blobPhotos", name[..^4])?.Body["blob"]?["data"]?.ToString() is { } data)
    {
        return Results.Bytes(Convert.FromBase64String(data), "image/jpeg");
    }
    if (Path.GetFileName(name) != name || !File.Exists(path))
    {
        return Results.NotFound();
    }
    var contentType = Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".jpg" or ".jpeg" => "image/jpeg",
        ".gif" => "image/gif",
        ".webp" => "image/webp",
        ".svg" => "image/svg+xml",
        _ => "application/octet-stream",
    };
    return Results.File(path, contentType);
});

// ---- Telemetry ingestion (Application Insights) ---------------------------------------------------

async Task<IResult> Track(HttpContext ctx)
{
    using var buffer = new MemoryStream();
    await ctx.Request.Body.CopyToAsync(buffer);
    var bytes = buffer.ToArray();
    if (bytes.Length > 2 && bytes[0] == 0x1f && bytes[1] == 0x8b)
    {
        using var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
        using var plain = new MemoryStream();
        await gzip.CopyToAsync(plain);
        bytes = plain.ToArray();
    }
    var text = Encoding.UTF8.GetString(bytes).Trim();
    var items = new List<JsonNode?>();
    try
    {
        if (text.StartsWith('['))
        {
            items.AddRange(JsonNode.Parse(text)!.AsArray());
        }
        else
        {
            items.AddRange(text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(line => JsonNode.Parse(line)));
        }
    }
    catch (JsonException)
    {
        ctx.Items["note"] = "items=? (body is not JSON)";
        return Results.Json(new { itemsReceived = 0, itemsAccepted = 0, errors = Array.Empty<object>() });
    }
    var kinds = items.GroupBy(i => (i?["name"]?.ToString() ?? "?").Split('.')[^1]).Select(g => $"{g.Key} {g.Count()}");
    ctx.Items["note"] = $"items={items.Count} ({string.Join(", ", kinds)})";
    return Results.Json(new { itemsReceived = items.Count, itemsAccepted = items.Count, errors = Array.Empty<object>() });
}

app.MapPost("/v2/track", (Delegate)Track);
app.MapPost("/v2.1/track", (Delegate)Track);

IResult QuickPulse(HttpContext ctx)
{
    // Always reports false, whereas the live-metrics service answers true while a viewer is
    // subscribed; nothing posted to these routes is kept.
    ctx.Response.Headers["x-ms-qps-subscribed"] = "false";
    return Results.Ok();
}

app.MapMethods("/QuickPulseService.svc/{**rest}", ["GET", "POST"], QuickPulse);
app.MapMethods("/api/QuickPulseService.svc/{**rest}", ["GET", "POST"], QuickPulse);

// ---- Start --------------------------------------------------------------------------------------

try
{
    await app.StartAsync();
}
catch (IOException ex)
{
    Console.Error.WriteLine($"StandInServer: cannot listen on 127.0.0.1:{options.Port}: {ex.Message}");
    return 4;
}
var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
var port = new Uri(address).Port;
var baseUrl = $"http://127.0.0.1:{port}";

// Placeholders in the seed files: {base} = this server's base URL, plus every entry of data/placeholders.json,
// overridable with --set name=value.
var placeholders = new Dictionary<string, string>(StringComparer.Ordinal);
var placeholderFile = Path.Combine(options.DataFolder, "placeholders.json");
if (File.Exists(placeholderFile))
{
    foreach (var (key, value) in JsonNode.Parse(File.ReadAllText(placeholderFile))!.AsObject())
    {
        placeholders[key] = value?.ToString() ?? "";
    }
}
foreach (var (key, value) in options.Placeholders)
{
    placeholders[key] = value;
}
placeholders["base"] = baseUrl;
string Substitute(string text)
{
    foreach (var (key, value) in placeholders)
    {
        text = text.Replace("{" + key + "}", JsonSerializer.Serialize(value, json)[1..^1]);
    }
    return text;
}

try
{
    var loaded = store.LoadSeed(options.DataFolder, Substitute);
    var productFile = Path.Combine(options.DataFolder, "products.json");
    if (File.Exists(productFile))
    {
        products.AddRange(JsonNode.Parse(Substitute(File.ReadAllText(productFile)))!.AsArray().OfType<JsonObject>());
    }
    Console.WriteLine($"StandInServer data {options.DataFolder}: {string.Join(", ", loaded)}; products {products.Count}; last_seq {store.LastSeq}");
}
catch (Exception ex) when (ex is JsonException or InvalidDataException or IOException)
{
    Console.Error.WriteLine($"StandInServer: cannot load the seed data: {ex.Message}");
    await app.StopAsync();
    return 3;
}

ready.SetResult();
Console.WriteLine($"StandInServer listening on {baseUrl}");
await app.WaitForShutdownAsync();
return 0;

// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Security.Cryptography;

namespace Couchbase.Lite;

/// <summary>Binary content stored beside a document; the bytes live in the database's Attachments folder.</summary>
public sealed class Blob
{
    private readonly Database? _database;
    private byte[]? _content;

    public Blob(string contentType, byte[] content)
    {
        ArgumentNullException.ThrowIfNull(contentType);
        ArgumentNullException.ThrowIfNull(content);
        ContentType = contentType;
        _content = content.ToArray();
        Length = _content.Length;
        Digest = ComputeDigest(_content);
    }

    internal Blob(Database? database, Dictionary<string, object?> properties)
    {
        _database = database;
        ContentType = properties.GetValueOrDefault("content_type") as string ?? "application/octet-stream";
        Digest = properties.GetValueOrDefault("digest") as string ?? "";
        Length = (int)Values.AsLong(properties.GetValueOrDefault("length"));
    }

    internal string ContentType { get; }

    internal int Length { get; }

    internal string Digest { get; }

    /// <summary>The bytes, or null when they are not in the blob store.</summary>
    public byte[]? Content => _content ??= _database?.ReadBlob(Digest);

    internal Dictionary<string, object?> ToProperties() => new()
    {
        ["@type"] = "blob",
        ["content_type"] = ContentType,
        ["digest"] = Digest,
        ["length"] = (long)Length
    };

    internal static bool IsBlob(Dictionary<string, object?> properties) =>
        properties.TryGetValue("@type", out var type) && type is "blob";

    internal static string ComputeDigest(byte[] content) => "sha1-" + Convert.ToBase64String(SHA1.HashData(content));

    public override string ToString() => $"Blob[{ContentType}; {Length} bytes; {Digest}]";
}

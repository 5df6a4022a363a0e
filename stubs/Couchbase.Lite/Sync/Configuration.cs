// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
using System.Security.Cryptography.X509Certificates;

namespace Couchbase.Lite.Sync;

public interface IEndpoint
{
}

/// <summary>A Sync Gateway database URL, e.g. ws://127.0.0.1:4984/oblador.</summary>
public sealed class URLEndpoint : IEndpoint
{
    public URLEndpoint(Uri url)
    {
        ArgumentNullException.ThrowIfNull(url);
        if (url.Scheme is not ("ws" or "wss" or "http" or "https"))
        {
            throw new ArgumentException($"Unsupported endpoint scheme {url.Scheme}.", nameof(url));
        }
        Url = url;
    }

    internal Uri Url { get; }

    public override string ToString() => Url.ToString();
}

public abstract class Authenticator
{
    internal abstract void Apply(HttpRequestMessage request);
}

public sealed class BasicAuthenticator : Authenticator
{
    public BasicAuthenticator(string username, string password)
    {
        Username = username;
        Password = password;
    }

    internal string Username { get; }

    internal string Password { get; }

    internal override void Apply(HttpRequestMessage request) =>
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
            "Basic", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"{Username}:{Password}")));

    public override string ToString() => $"Basic({Username})";
}

public enum ReplicatorType
{
    PushAndPull,
    Push,
    Pull
}

public sealed class CollectionConfiguration
{
    /// <summary>Channels to pull; null, empty or "*" pulls every channel the user may see.</summary>
    public IList<string>? Channels { get; set; }
}

public sealed class ReplicatorConfiguration
{
    private readonly List<Collection> _collections = [];
    private readonly Dictionary<Collection, CollectionConfiguration> _collectionConfigs = [];

    public ReplicatorConfiguration(IEndpoint target)
    {
        ArgumentNullException.ThrowIfNull(target);
        Target = target;
    }

    internal IEndpoint Target { get; }

    public ReplicatorType ReplicatorType { get; set; } = ReplicatorType.PushAndPull;

    public bool Continuous { get; set; }

    public Authenticator? Authenticator { get; set; }

    public X509Certificate2? PinnedServerCertificate { get; set; }

    /// <summary>Poll interval of a continuous replicator (2 s when null).</summary>
    public TimeSpan? Heartbeat { get; set; }

    /// <summary>Attempts before giving up on transient errors; 0 = default (10 one-shot, unlimited continuous).</summary>
    public int MaxAttempts { get; set; }

    /// <summary>Longest wait between attempts (300 s when null).</summary>
    public TimeSpan? MaxAttemptsWaitTime { get; set; }

    /// <summary>Extra HTTP headers sent verbatim with every request (e.g. Authorization: Bearer …).</summary>
    public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

    public IReadOnlyList<Collection> Collections => _collections;

    public void AddCollection(Collection collection, CollectionConfiguration? configuration = null)
    {
        ArgumentNullException.ThrowIfNull(collection);
        if (!_collections.Contains(collection))
        {
            _collections.Add(collection);
        }
        _collectionConfigs[collection] = configuration ?? new CollectionConfiguration();
    }

    public CollectionConfiguration? GetCollectionConfig(Collection collection) => _collectionConfigs.GetValueOrDefault(collection);

    public override string ToString() =>
        $"{Target} {ReplicatorType}{(Continuous ? " continuous" : "")} [" +
        string.Join(", ", _collections.Select(c => $"{c.FullName}:{string.Join("|", GetCollectionConfig(c)?.Channels ?? [])}")) + "]";
}

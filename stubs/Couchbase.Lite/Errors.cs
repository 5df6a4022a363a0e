// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
namespace Couchbase.Lite;

/// <summary>Error codes the stand-in reports.</summary>
public enum CouchbaseLiteError
{
    Unknown,
    NotFound,
    InvalidParameter,
    NotOpen,
    UnknownHost,
    ConnectionRefused,
    Timeout,
    NetworkReset,
    HTTPAuthRequired,
    HTTPForbidden,
    HTTPNotFound,
    HTTPInternalServerError,
    HTTPServiceUnavailable,
    RemoteError
}

/// <summary>Where an error came from.</summary>
public enum CouchbaseLiteErrorType
{
    CouchbaseLite,
    POSIX,
    Network,
    WebSocket
}

public abstract class CouchbaseException : Exception
{
    protected CouchbaseException(CouchbaseLiteErrorType domain, CouchbaseLiteError error, string message, Exception? inner = null)
        : base(message, inner)
    {
        Domain = domain;
        Error = error;
    }

    public CouchbaseLiteError Error { get; }

    public CouchbaseLiteErrorType Domain { get; }

    public override string ToString() => $"{GetType().Name} ({Domain}/{Error}): {Message}";
}

public sealed class CouchbaseLiteException : CouchbaseException
{
    public CouchbaseLiteException(CouchbaseLiteError error, string message, Exception? inner = null)
        : base(CouchbaseLiteErrorType.CouchbaseLite, error, message, inner)
    {
    }
}

public sealed class CouchbaseNetworkException : CouchbaseException
{
    public CouchbaseNetworkException(CouchbaseLiteError error, string message, Exception? inner = null)
        : base(CouchbaseLiteErrorType.Network, error, message, inner)
    {
    }
}

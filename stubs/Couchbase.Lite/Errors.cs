// Part of a stand-in for the Couchbase Lite package (not served here), written from the app's calls.
namespace Couchbase.Lite;

/// <summary>Error codes the stand-in reports.</summary>
public enum CouchbaseLiteError
{
    /// <summary>
    /// These values count up from zero and do not match the numbers of Couchbase Lite's own error
    /// codes, so compare them by name.
    /// </summary>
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

public abstract class CouchbaseException : Exception
{
    protected CouchbaseException(CouchbaseLiteError error, string message, Exception? inner = null)
        : base(message, inner)
    {
        Error = error;
    }

    public CouchbaseLiteError Error { get; }

    public override string ToString() => $"{GetType().Name} ({Error}): {Message}";
}

public sealed class CouchbaseLiteException : CouchbaseException
{
    public CouchbaseLiteException(CouchbaseLiteError error, string message, Exception? inner = null)
        : base(error, message, inner)
    {
    }
}

public sealed class CouchbaseNetworkException : CouchbaseException
{
    public CouchbaseNetworkException(CouchbaseLiteError error, string message, Exception? inner = null)
        : base(error, message, inner)
    {
    }
}

namespace Extensions.CouchbaseLite.Exceptions;

/// <summary>
/// Raised by the data and sync managers for invalid configurations and unexpected data source
/// results.
/// </summary>
public class CbLiteException : Exception
{
    public CbLiteException(string message) : base(message)
    {
    }
}

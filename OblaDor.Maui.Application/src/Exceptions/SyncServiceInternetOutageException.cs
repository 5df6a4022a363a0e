namespace OblaDor.Maui.Application.Exceptions;

/// <summary>
/// A replication run failed because the server could not be reached (no internet).
/// </summary>
public class SyncServiceInternetOutageException : SyncServiceException
{
    public SyncServiceInternetOutageException(string message, Exception? innerException) : base(message, innerException) {}
}

namespace OblaDor.Maui.Application.Exceptions;

/// <summary>
/// A replication run of the sync service failed.
/// </summary>
public class SyncServiceException : Exception
{
    public SyncServiceException(string message, Exception? innerException) : base(message, innerException) {}
}

/*
 * Exception type for an invalid deep link, an InvalidOperationException that can also wrap an
 * inner cause.
 */
namespace OblaDor.Maui.Application.Navigation;

public class InvalidDeepLinkException : InvalidOperationException
{
    public InvalidDeepLinkException(string message) : base(message)
    {
    }

    public InvalidDeepLinkException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

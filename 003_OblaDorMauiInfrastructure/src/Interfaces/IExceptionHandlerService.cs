namespace OblaDor.Maui.Infrastructure.Interfaces;

/// <summary>
/// Implementations receive any exception thrown in the app and decide how it is reported.
/// </summary>
public interface IExceptionHandlerService
{
    void HandleThrownException(Exception exc);
}

/*
 * Declares the contract for handling an exception passed in by a caller.
 */
namespace OblaDor.Maui.Core.Services;

public interface IExceptionHandlerService
{
    void HandleThrownException(Exception exc);
}

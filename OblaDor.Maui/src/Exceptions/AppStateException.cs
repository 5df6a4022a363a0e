/*
 * Exception that carries only a caller-supplied message, adding no other members.
 */
namespace OblaDor.Maui.Exceptions;

public class AppStateException : Exception
{
    public AppStateException(string message) : base(message) { }
}

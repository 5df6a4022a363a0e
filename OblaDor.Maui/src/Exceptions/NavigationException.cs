/*
 * Exception that carries only a caller-supplied message, adding no other members.
 */
namespace OblaDor.Maui.Exceptions;

public class NavigationException : Exception
{
    public NavigationException(string message) : base(message) { }
}

/*
 * Exception that carries a message about an identity-related failure.
 */
namespace OblaDor.Maui.Infrastructure.Exceptions
{
    public class IdentityException : Exception
    {
        public IdentityException(string message) : base(message)
        {
        }
    }
}

/*
 * Casts an object to a requested type, throwing ArgumentException naming that type otherwise; null
 * always fails the check.
 */
using OblaDor.Maui.Core.Extensions;

namespace OblaDor.Maui.Infrastructure.Extensions;

public static class ObjectExtensions
{
    public static T EnsureType<T>(this object obj)
    {
        if (obj is not T variable)
        {
            throw new ArgumentException("obj must be of type: " + typeof(T).ToFullName());
        }

        return variable;
    }
}

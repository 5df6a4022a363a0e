/*
 * Builds a single-line log string for an MSAL account with its runtime type, environment, home
 * account identifiers and user name.
 */
using Microsoft.Identity.Client;

namespace OblaDor.Maui.Infrastructure.Extensions;

public static class IAccountExtensions
{
    /// <summary>
    /// Returns string representation for the purpose of debuging.
    /// </summary>
    public static string ToDebugString(this IAccount account)
    {
        // HomeAccountId is dereferenced directly, so an account without one throws here.
        return $"{account.GetType().FullName}: Environment: {account.Environment} HomeAccountId.Identifier:{account.HomeAccountId.Identifier} HomeAccountId.ObjectId:{account.HomeAccountId.ObjectId} HomeAccountId.TenantId:{account.HomeAccountId.TenantId} Username:{account.Username}";
    }
}

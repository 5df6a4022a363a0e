/*
 * Signs users in and out through the MSAL wrapper and tells the rest of the app about the result.
 * LoginAsync runs the interactive flow against the sign-in policy. RefreshLoginAsync reuses the
 * first cached account silently, against the policy named in that account's acr claim. LogoutAsync
 * removes every cached account. Both sign-in paths turn the returned claims into a User, send it
 * to analytics and publish a UserChangedNotification with the ID token, while logout publishes one
 * with nulls.
 */
using System.Security.Claims;
using OblaDor.Maui.Application.Exceptions;
using OblaDor.Maui.Application.Identity;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Logging;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Extensions;
using OblaDor.Maui.Infrastructure.Logging;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Identity.Client;

namespace OblaDor.Maui.Infrastructure.Identity;

public class IdentityService(
    ILogger<IdentityService> logger,
    IAnalyticsService analytics,
    IMediator mediator,
    IPublicClientApplicationWrapper publicClientApplication,
    AuthenticationOptions options
    ) : IIdentityService
{
    public async Task<User?> LoginAsync(CancellationToken cancellationToken)
    {
        User? user = null;

        try
        {
            var authority = BuildAzureB2CAuthority(options.SignInPolicy);

            var result = await publicClientApplication
                .AcquireTokenInteractiveAsync(
                    authority,
                    options.Scopes,
                    cancellationToken).ConfigureAwait(false);

            logger.LogAuthenticationResultMetadataInformation(nameof(publicClientApplication.AcquireTokenInteractiveAsync),
                result.AuthenticationResultMetadata);

            user = Create(result.ClaimsPrincipal);

            // The fixed appChannel and the authType ("login" here, "refresh" in RefreshLoginAsync)
            // tell analytics which path identified the user.
            analytics.IdentifyUser(user.Id, new Dictionary<string, object>
            {
                { "firstName", user.FirstName },
                { "lastName" , user.LastName },
                { "email", user.Email },
                { "appChannel", "buyer_app" },
                { "id", user.Id },
                { "fullName",user.FullName},
                { "initials", user.Initials},
                { "Type", user.Type},
                { "authType",  "login"}
            });

            mediator.Publish(new UserChangedNotification(user, result.IdToken), cancellationToken);
        }
        catch (MsalException ex)
        {
            // Only a user-cancelled interaction becomes UserCanceledException, with the MSAL error
            // kept as the inner exception; any other MSAL error is rethrown unchanged.
            if (ex.ErrorCode == "authentication_canceled")
            {
                throw new UserCanceledException("Authentication canceled. See inner exception for details. ", ex);
            }

            throw;
        }

        return user;
    }

    public async Task<User?> RefreshLoginAsync(CancellationToken cancellationToken)
    {
        User? user = null;
        string? idToken = null;

        try
        {
            var accounts = await publicClientApplication.InnerClientApplication
                .GetAccountsAsync()
                .ConfigureAwait(false);

            // With no cached account nothing is acquired, but a notification with a null user and
            // a null token still goes out.
            if (accounts.Any())
            {
                // Several cached accounts are only logged; the first one is used regardless.
                if (accounts.Count() > 1)
                {
                    logger.LogMultipleAccountCredentialsExistInCacheWarning(
                        accounts.ToDebugString(a => a.ToDebugString()));
                }

                var account = accounts.First();
                var claimsPrincipal = publicClientApplication.Create(account);
                // The acr claim's value is used as the policy name, so the silent request goes to
                // the authority named in that account's token.
                var policyName = GetPolicyName(claimsPrincipal);

                var authority = BuildAzureB2CAuthority(policyName);

                var result = await publicClientApplication
                    .AcquireTokenSilentAsync(
                        authority,
                        options.Scopes,
                        account,
                        cancellationToken).ConfigureAwait(false);

                logger.LogAuthenticationResultMetadataInformation(nameof(publicClientApplication.AcquireTokenSilentAsync),
                    result.AuthenticationResultMetadata);

                idToken = result.IdToken;
                user = Create(result.ClaimsPrincipal);

                analytics.IdentifyUser(user.Id, new Dictionary<string, object>
                {
                    { "firstName", user.FirstName },
                    { "lastName" , user.LastName },
                    { "email", user.Email },
                    { "appChannel", "buyer_app" },
                    { "id", user.Id },
                    { "fullName",user.FullName},
                    { "initials", user.Initials},
                    { "Type", user.Type},
                    { "authType",  "refresh"}
                });
            }
        }
        catch (MsalUiRequiredException)
        {
        }

        // This is reached on success, with no cached account, or after MsalUiRequiredException is
        // swallowed above; in the last two cases both user and idToken are null.
        mediator.Publish(new UserChangedNotification(user, idToken), cancellationToken);
        return user;
    }

    public async Task LogoutAsync(CancellationToken cancellationToken)
    {
        var accounts = await publicClientApplication.InnerClientApplication
            .GetAccountsAsync()
            .ConfigureAwait(false);

        // Every cached account is removed, one at a time, before the signed-out notification is
        // published.
        foreach (var account in accounts)
        {
            await publicClientApplication.InnerClientApplication.RemoveAsync(account).ConfigureAwait(false);
        }

        mediator.Publish(new UserChangedNotification(null, null), cancellationToken);
    }

    private User Create(ClaimsPrincipal claimsPrincipal)
    {
        // The sub claim is required: a missing or empty value throws ArgumentException, which
        // neither sign-in method catches.
        var profileId = claimsPrincipal.FindFirst("sub")?.Value;

        ArgumentException.ThrowIfNullOrEmpty(profileId);

        var firstName = claimsPrincipal.FindFirst("given_name")?.Value;
        var lastName = claimsPrincipal.FindFirst("family_name")?.Value;
        var email = claimsPrincipal.FindFirst("email")?.Value;
        var userType = claimsPrincipal.FindFirst("extension_userType")?.Value;

        // Missing name, email or userType claims are passed as empty strings rather than null.
        return new User(profileId, firstName ?? string.Empty, lastName ?? string.Empty,
            email ?? string.Empty, userType ?? string.Empty);
    }

    private string GetPolicyName(ClaimsPrincipal principal)
    {
        var acr = principal.FindFirst("acr");

        if (acr is null)
        {
            throw new InvalidOperationException("The 'acr' claim is missing from the principal. ");
        }

        return acr.Value;
    }

    private string BuildAzureB2CAuthority(string policyName)
    {
        return $"{options.BaseAddress}/{policyName}";
    }
}

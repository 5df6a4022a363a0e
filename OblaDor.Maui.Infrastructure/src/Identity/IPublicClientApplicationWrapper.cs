/*
 * Puts MSAL's IPublicClientApplication behind an interface. It offers interactive and silent token
 * acquisition for a given B2C authority and scopes, and turns an account into a ClaimsPrincipal.
 */
using System.Security.Claims;
using Microsoft.Identity.Client;

namespace OblaDor.Maui.Infrastructure.Identity;

public interface IPublicClientApplicationWrapper
{
	IPublicClientApplication InnerClientApplication { get; }
	ClaimsPrincipal Create(IAccount account);
	Task<AuthenticationResult> AcquireTokenInteractiveAsync(string b2cAuthority, string[] scopes, CancellationToken cancellationToken);
	Task<AuthenticationResult> AcquireTokenSilentAsync(string b2cAuthority, string[] scopes, IAccount account, CancellationToken cancellationToken);
}

/*
 * Wraps an MSAL public client application so that both token acquisition calls target a B2C
 * authority supplied per call. It also turns an account into the claims principal of its tenant
 * profile.
 */
using Microsoft.Identity.Client;
using System.Security.Claims;

namespace OblaDor.Maui.Infrastructure.Identity;

public class PublicClientApplicationWrapper(IPublicClientApplication innerClientApplication) : IPublicClientApplicationWrapper
{
    public IPublicClientApplication InnerClientApplication { get; } = innerClientApplication;

    public ClaimsPrincipal Create(IAccount account)
    {
        var tenantProfiles = account.GetTenantProfiles();
        // Single throws unless the account has exactly one tenant profile.
        var tenantProfile = tenantProfiles.Single();
        return tenantProfile.ClaimsPrincipal;
    }

    public Task<AuthenticationResult> AcquireTokenInteractiveAsync(string b2cAuthority, string[] scopes, CancellationToken cancellationToken)
    {
        // Interactive sign-in uses the embedded web view rather than the system browser.
        return InnerClientApplication.AcquireTokenInteractive(scopes)
            .WithUseEmbeddedWebView(true)
            .WithB2CAuthority(b2cAuthority)
            .ExecuteAsync(cancellationToken);
    }

    public Task<AuthenticationResult> AcquireTokenSilentAsync(string b2cAuthority, string[] scopes, IAccount account, CancellationToken cancellationToken)
    {
        return InnerClientApplication.AcquireTokenSilent(scopes, account)
            .WithB2CAuthority(b2cAuthority)
            .ExecuteAsync(cancellationToken);
    }
}

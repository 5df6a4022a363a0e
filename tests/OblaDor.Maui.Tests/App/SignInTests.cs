/*
 * Checks sign-in and sign-out. The first test builds an IdentityService by hand from container
 * services plus MsalStandIn, whose Answer decides what the interactive sign-in returns. It checks
 * that a cancelled sign-in fails and that a returned account becomes the app's user everywhere.
 * The second test signs out through the profile drawer and checks that the user is cleared from
 * the app state, push notifications and logging.
 */
using System.Security.Claims;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Identity.Client;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Exceptions;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Logging;
using OblaDor.Maui.Infrastructure.Identity;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using OneSignalSDK.DotNet;

namespace OblaDor.Maui.Tests.App;

public class SignInTests(StandInServerFixture server) : AppTest(server)
{
    [Fact]
    public async Task A_cancelled_sign_in_is_UserCanceledException_and_a_returned_account_becomes_the_user_who_reaches_the_markets()
    {
        await PageAsync<LandingPage>();
        var msal = new MsalStandIn();
        var identityService = new IdentityService(Services.GetRequiredService<ILogger<IdentityService>>(),
            Services.GetRequiredService<IAnalyticsService>(), Services.GetRequiredService<IMediator>(), msal,
            Services.GetRequiredService<IOptions<AuthenticationOptions>>().Value);

        // MSAL's cancel error code must surface as the app's UserCanceledException, not as the
        // MSAL exception.
        msal.Answer = () => throw new MsalClientException("authentication_canceled", "The user cancelled.");
        await Assert.ThrowsAsync<UserCanceledException>(() => identityService.LoginAsync(CancellationToken.None));

        // No "extension_userType" claim: the user still signs in.
        msal.Answer = () => new AuthenticationResult("access-token", false, "test-user-1", DateTimeOffset.Now.AddHours(1),
            DateTimeOffset.Now.AddHours(1), "tenant", null, "stand-in-id-token", ["openid"], Guid.NewGuid(),
            claimsPrincipal: new ClaimsPrincipal(new ClaimsIdentity(
            [
                new Claim("sub", "test-user-1"), new Claim("given_name", "Test"), new Claim("family_name", "User"),
                new Claim("email", "test@example.com"),
            ])));
        // The same service is reused with a new Answer, so the failed attempt above must leave no
        // state behind.
        var user = await identityService.LoginAsync(CancellationToken.None);

        // FullName joins the given and family names, Initials takes their first letters ("T" and
        // "U"), and Type is empty because the result has no user-type claim.
        Assert.Equal(("test-user-1", "Test User", "test@example.com", "TU", ""), (user!.Id, user.FullName, user.Email, user.Initials, user.Type));
        // The interactive call must be made against the configured sign-in policy.
        Assert.EndsWith("/" + Services.GetRequiredService<IOptions<AuthenticationOptions>>().Value.SignInPolicy, msal.Authority);
        // A successful login alone takes the running app on to the markets page.
        await PageAsync<AllMarketsPage>();
        Assert.Equal(user, Services.GetRequiredService<IAppStateManager>().AppState.User);
        // The push-notification external id becomes the user's id.
        Assert.Equal("test-user-1", OneSignal.User.ExternalId);
        // The logging user is set to the email from the claims.
        Assert.Equal("test@example.com", Services.GetRequiredService<IExternalLogging>().GetUser());
    }

    [Fact]
    public async Task Signing_out_from_the_profile_drawer_returns_to_landing_without_the_user()
    {
        await SignInAsync();
        var markets = await PageAsync<AllMarketsPage>();
        await OnLoop(() => { ((AllMarketsPageModel)markets.BindingContext).ShowProfileCommand.Execute(null); return true; });
        var profile = await PageAsync<ProfilePage>();
        // The drawer's opening animations must finish before the app stops, or they throw into the
        // next test.
        await Task.Delay(1500); // the drawer's opening animations end before the app stops (else they throw into the next test)

        await OnLoop(() => ((ProfileViewModel)profile.BindingContext).SignOutCommand.ExecuteAsync(null));

        await PageAsync<LandingPage>();
        Assert.Null(Services.GetRequiredService<IAppStateManager>().AppState.User);
        // Clearing the push external id is polled because it is not complete when sign-out
        // returns.
        await UntilAsync(() => OneSignal.User.ExternalId is null);
        // Logging falls back to "anonymous" once no user is signed in.
        Assert.Equal("anonymous", Services.GetRequiredService<IExternalLogging>().GetUser());
    }

    /// <summary>The MSAL boundary: answers the interactive sign-in as the web view would.</summary>
    private sealed class MsalStandIn : IPublicClientApplicationWrapper
    {
        /// <summary>
        /// Throws by default, so a test that never sets Answer fails at the interactive call.
        /// </summary>
        public Func<AuthenticationResult> Answer { get; set; } = () => throw new InvalidOperationException();

        public string? Authority { get; private set; }

        /// <summary>
        /// Members the tests never reach throw NotSupportedException.
        /// </summary>
        public IPublicClientApplication InnerClientApplication => throw new NotSupportedException();

        public ClaimsPrincipal Create(IAccount account) => throw new NotSupportedException();

        public Task<AuthenticationResult> AcquireTokenInteractiveAsync(string b2cAuthority, string[] scopes, CancellationToken cancellationToken)
        {
            // Records the authority so the test can check which policy was used.
            Authority = b2cAuthority;
            return Task.FromResult(Answer());
        }

        public Task<AuthenticationResult> AcquireTokenSilentAsync(string b2cAuthority, string[] scopes, IAccount account, CancellationToken cancellationToken) =>
            throw new NotSupportedException();
    }
}

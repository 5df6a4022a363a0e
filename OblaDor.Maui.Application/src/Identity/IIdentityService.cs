/*
 * Cancellable async login, refresh and logout. Both login calls yield User?, so callers must
 * handle a null result.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Identity;

public interface IIdentityService
{
    Task<User?> RefreshLoginAsync(CancellationToken token);
    Task<User?> LoginAsync(CancellationToken token);
    Task LogoutAsync(CancellationToken token);
}

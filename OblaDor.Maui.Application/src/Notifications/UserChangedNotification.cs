/*
 * MediatR notification that carries a user and an ID token, either of which may be null, fixed at
 * construction.
 */
using OblaDor.Maui.Core.Models;
using MediatR;

namespace OblaDor.Maui.Application.Notifications;

public class UserChangedNotification : INotification
{
    public User? User { get; }

    public string? IdToken { get; }

    public UserChangedNotification(User? user, string? idToken)
    {
        User = user;
        IdToken = idToken;
    }
}

/*
 * MediatR notification carrying a User and an ID token, both fixed at construction.
 */
using OblaDor.Maui.Core.Models;

using MediatR;

namespace OblaDor.Maui.Application.Identity;

public class UserChangedNotification(
    User user,
    string idToken) : INotification
{
    public User User { get; } = user;
    public string IdToken { get; } = idToken;
}

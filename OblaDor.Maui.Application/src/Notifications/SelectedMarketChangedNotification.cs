using OblaDor.Maui.Core.Models;
using MediatR;

namespace OblaDor.Maui.Application.Notifications;

/// <summary>
/// Carries both the previous and the new user and market, so handlers can act on the change without
/// reading app state. Any of the four may be null, such as no old market on the first selection.
/// </summary>
public class SelectedMarketChangedNotification : INotification
{
    /// <summary>
    /// The new user, if any, that was selected by the app user in the app.
    /// </summary>
    public User? NewUser { get; }

    /// <summary>
    /// The old user, if any, that was previously selected by the app user in the app.
    /// </summary>
    public User? OldUser { get; }

    /// <summary>
    /// The ID of the new market, if any, that was selected by the app user in the app.
    /// </summary>
    public int? NewSelectedMarketId { get; }

    /// <summary>
    /// The ID of the previous market, if any, that was selected by the app user in the app.
    /// </summary>
    public int? OldSelectedMarketId { get; }

    public SelectedMarketChangedNotification(User? newUser, User? oldUser, int? newSelectedMarketId, int? oldSelectedMarketId)
    {
        NewUser = newUser;
        OldUser = oldUser;
        NewSelectedMarketId = newSelectedMarketId;
        OldSelectedMarketId = oldSelectedMarketId;
    }
}

/*
 * Immutable MediatR notification carrying the before and after user and selected market id, so its
 * handlers can compare the old and new values.
 */
using OblaDor.Maui.Core.Models;
using MediatR;

namespace OblaDor.Maui.Notifications
{
    public class SelectedMarketChangedNotification : INotification
    {
        public User NewUser { get; }

        public User OldUser { get; }

        /// <summary>
        /// Both market ids are nullable, so either side of the change may carry no market id.
        /// </summary>
        public int? NewSelectedMarketId { get; }

        public int? OldSelectedMarketId { get; }

        public SelectedMarketChangedNotification(User newUser, User oldUser, int? newSelectedMarketId, int? oldSelectedMarketId)
        {
            NewUser = newUser;
            OldUser = oldUser;
            NewSelectedMarketId = newSelectedMarketId;
            OldSelectedMarketId = oldSelectedMarketId;
        }
    }
}

/*
 * Stops replication of the previously selected market's data when the same user switches to
 * another market.
 */
using OblaDor.Maui.Application.Handlers;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Notifications;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Handlers
{
    public class
        DataSourceSelectedMarketChangedNotificationHandler : BaseNotificationHandler<SelectedMarketChangedNotification>
    {
        private readonly ISyncService _syncService;

        public DataSourceSelectedMarketChangedNotificationHandler(
            ILogger<SelectedMarketChangedNotification> logger,
            ISyncService syncService)
            : base(logger)
        {
            _syncService = syncService;
        }

        protected override async Task HandleOrThrow(SelectedMarketChangedNotification? notification,
            CancellationToken cancellationToken)
        {
            // A null notification, or one with no previous user, is ignored.
            if (notification is not { OldUser: not null })
            {
                return;
            }

            // The stop happens only when a previous market exists and the user is unchanged. If
            // the new user differs from the old one, including when the new user is null, nothing
            // is stopped here.
            if (notification.OldSelectedMarketId.HasValue && Equals(notification.NewUser, notification.OldUser))
            {
                await _syncService.StopAllMarketSpecificReplicationAsync(notification.OldUser.Id,
                    notification.OldSelectedMarketId.Value);
            }
        }
    }
}

/*
 * Keeps the sync service's data-source session in step with the signed-in user. A user-change
 * notification carrying both a user and an ID token logs the sync service in with that token. Any
 * other notification logs it out. Log entries mark the start and end of each step separately.
 */
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Handlers;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Notifications;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Handlers;

public class DataSourceUserChangedNotificationHandler : BaseNotificationHandler<UserChangedNotification>
{
    private readonly ISyncService _syncService;
    private readonly IServiceProvider _serviceProvider;

    public DataSourceUserChangedNotificationHandler(
        ILogger<UserChangedNotification> logger,
        ISyncService syncService,
        IServiceProvider serviceProvider)
        : base(logger)
    {
        _syncService = syncService;
        _serviceProvider = serviceProvider;
    }

    protected override async Task HandleOrThrow(UserChangedNotification? notification,
        CancellationToken cancellationToken)
    {
        // A null notification, or a user without a token, counts as signed out and takes the
        // logout branch.
        if (notification is { User: not null, IdToken: not null })
        {
            Logger.LogUserAuthenticatingToDataSource(notification.User);

            // The photo service is resolved only after this call returns, so its replication
            // starts with the token already set.
            _syncService.LogIn(notification.IdToken);

            Logger.LogUserAuthenticatedToDataSource(notification.User);

            // The photo service starts the blob-photo replication, which needs the token, when it is created.
            _serviceProvider.GetRequiredService<IPhotoService>();
        }
        else
        {
            Logger.LogUserDeauthenticatingToDataSource();

            // Logout is awaited, so the finished entry is logged only after it completes.
            await _syncService.LogOutAsync();

            Logger.LogUserDeauthenticatedToDataSource();
        }
    }
}

using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Core.Models;
using MediatR;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Services;

/// <summary>
/// Holds the signed-in user and the current navigation route. AppState stays null until the first
/// Update. Each Update raises AppStateInitialized (first time only), UserChanged, SelectedMarketChanged
/// (and publishes SelectedMarketChangedNotification) for what actually changed, then AppStateChanged.
/// An Update equal to the current state replaces the stored route object but raises nothing.
/// </summary>
public class AppStateManager : IAppStateManager
{
    private readonly ILogger<AppStateManager> _logger;
    private readonly IMediator _mediator;
    private readonly object _lock = new();

    public AppState AppState { get; private set; } = null!;

    public event AppStateChangedEvent? AppStateChanged;
    public event SelectedMarketChangedEvent? SelectedMarketChanged;
    public event AppStateInitializedEvent? AppStateInitialized;
    public event Action<UserChangedEventArgs>? UserChanged;

    public AppStateManager(ILogger<AppStateManager> logger, IMediator mediator)
    {
        _logger = logger;
        _mediator = mediator;
    }

    public void Update(User user, NavigationRoute navigationRoute)
    {
        AppState? oldAppState;
        AppState newAppState = new(user, navigationRoute);

        lock (_lock)
        {
            oldAppState = AppState;
            AppState = newAppState;
        }

        if (newAppState.Equals(oldAppState))
        {
            return;
        }

        _logger.LogAppStateChanged(newAppState);

        if (oldAppState is null)
        {
            AppStateInitialized?.Invoke(new AppStateInitializedEventArgs(newAppState));
        }

        var oldUser = oldAppState?.User;
        if (!Equals(oldUser, user))
        {
            _logger.LogUserChanged(oldUser, user);
            UserChanged?.Invoke(new UserChangedEventArgs(user, oldUser));
        }

        var oldSelectedMarketId = oldAppState?.NavigationRoute.SelectedMarketId;
        var newSelectedMarketId = navigationRoute.SelectedMarketId;
        if (oldSelectedMarketId != newSelectedMarketId)
        {
            SelectedMarketChanged?.Invoke(new SelectedMarketChangedEventArgs(user, oldSelectedMarketId, newSelectedMarketId));

            // DataSourceSelectedMarketChangedNotificationHandler stops the old market's replication.
            _mediator.Publish(new SelectedMarketChangedNotification(user, oldUser, newSelectedMarketId, oldSelectedMarketId))
                .SafeFireAndForgetWithTypeLogging<Task>(nameof(SelectedMarketChangedNotification), _logger,
                    e => _logger.LogError(e, "Publishing {Notification} failed", nameof(SelectedMarketChangedNotification)));
        }

        AppStateChanged?.Invoke(new AppStateChangedEventArgs(newAppState));
    }
}

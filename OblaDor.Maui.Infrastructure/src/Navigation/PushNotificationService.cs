/*
 * Connects OneSignal's notification manager to the app. StartListening subscribes a click handler
 * to the manager's Clicked event, and PromptForPushNotificationsPermissionAsync asks for push
 * permission. The constructor only stores its four dependencies.
 */
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Core.Services;
using MediatR;
using Microsoft.Extensions.Logging;
using OneSignalSDK.DotNet.Core.Notifications;

namespace OblaDor.Maui.Infrastructure.Navigation;

public partial class PushNotificationService : IPushNotificationService
{
    private readonly INotificationsManager _notificationsManager;
    private readonly ILogger<PushNotificationService> _logger;
    private readonly IMediator _mediator;
    private readonly IExceptionHandlerService _exceptionHandlerService;

    public PushNotificationService(
        INotificationsManager notificationsManager,
        ILogger<PushNotificationService> logger,
        IMediator mediator,
        IExceptionHandlerService exceptionHandlerService
    )
    {
        _logger = logger;
        _mediator = mediator;
        _exceptionHandlerService = exceptionHandlerService;
        _notificationsManager = notificationsManager;
    }

    public void StartListening()
    {
        // Each call adds another subscription, so calling this twice makes every click run the
        // handler twice.
        _notificationsManager.Clicked += Notifications_Clicked;
    }

    public async Task PromptForPushNotificationsPermissionAsync()
    {
        await _notificationsManager.RequestPermissionAsync(true);
    }
}

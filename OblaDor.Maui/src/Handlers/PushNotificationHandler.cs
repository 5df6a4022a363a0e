using OblaDor.Maui.Application.Handlers;
using OblaDor.Maui.Application.Notifications;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Handlers;

public class PushNotificationHandler : BaseNotificationHandler<PushNotification>
{
    private readonly IAppNavigation _appNavigation;

    public PushNotificationHandler(
        ILogger<PushNotification> logger,
        IAppNavigation appNavigation)
        : base(logger)
    {
        _appNavigation = appNavigation;
    }

    protected override async Task HandleOrThrow(PushNotification? notification, CancellationToken cancellationToken)
    {
        // A "WebUrl" entry in the additional data (null when the push has none) wins over the
        // launch URL; a non-string value falls through to it.
        if (notification!.AdditionalData?.TryGetValue("WebUrl", out var webUrlValue) == true)
        {
            if (webUrlValue is string webUrl)
            {
                await _appNavigation.OpenUriAsync(webUrl);

                return;
            }
        }

        // An empty or null launch URL opens nothing.
        if (!string.IsNullOrEmpty(notification.LaunchUrlString))
        {
            await _appNavigation.OpenUriAsync(notification.LaunchUrlString);
        }
    }
}

/*
 * Subclasses implement HandleOrThrow and log through Logger. Handle writes the success entry only
 * after HandleOrThrow completes, and a failure ends Handle normally, so the await in the publisher
 * never sees it.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using OblaDor.Maui.Application.Extensions;

namespace OblaDor.Maui.Application.Handlers;

/// <summary>
/// Logs each notification around HandleOrThrow; an exception it throws is logged, not rethrown.
/// </summary>
public abstract class BaseNotificationHandler<TNotification> : INotificationHandler<TNotification>
    where TNotification : INotification
{
    protected ILogger Logger { get; }

    protected BaseNotificationHandler(ILogger logger)
    {
        Logger = logger;
    }

    public async Task Handle(TNotification notification, CancellationToken cancellationToken)
    {
        Logger.LogHandlingNotification(notification);
        try
        {
            await HandleOrThrow(notification, cancellationToken);
            Logger.LogHandledNotification(notification);
        }
        catch (Exception exception)
        {
            // This also catches OperationCanceledException, so a cancelled handler goes through
            // this same error log and Handle returns normally.
            Logger.LogHandleNotificationError(notification, exception);
        }
    }

    protected abstract Task HandleOrThrow(TNotification? notification, CancellationToken cancellationToken);
}

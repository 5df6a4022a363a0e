/*
 * A MediatR pre-processor that logs each incoming request at information level before its handler
 * runs.
 */
using MediatR.Pipeline;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Processors;

public class LoggingRequestPreProcessor<TRequest> : IRequestPreProcessor<TRequest>
{
    private readonly ILogger<TRequest> logger;

    public LoggingRequestPreProcessor(ILogger<TRequest> logger)
    {
        this.logger = logger;
    }

    public Task Process(TRequest request, CancellationToken cancellationToken)
    {
        // The @ prefix asks structured loggers to capture the request's properties rather than its
        // ToString text.
        this.logger.LogInformation("Request: {@Request}", request);

        return Task.CompletedTask;
    }
}

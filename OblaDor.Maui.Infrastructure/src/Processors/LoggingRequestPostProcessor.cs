/*
 * A MediatR post-processor that runs after a request's handler and logs the response at
 * information level, returning an already completed task.
 */
using MediatR.Pipeline;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Processors;

public class LoggingRequestPostProcessor<TRequest, TResponse> : IRequestPostProcessor<TRequest, TResponse>
{
    /// <summary>
    /// The logger category is the response type, so entries group by what was returned.
    /// </summary>
    private readonly ILogger<TResponse> logger;

    public LoggingRequestPostProcessor(ILogger<TResponse> logger)
    {
        this.logger = logger;
    }

    public Task Process(TRequest request, TResponse response, CancellationToken cancellationToken)
    {
        this.logger.LogInformation("Response: {@Response}", response);

        return Task.CompletedTask;
    }
}

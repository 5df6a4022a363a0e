using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;
using Polly;

namespace OblaDor.Maui.Infrastructure.Extensions;

/// <summary>
/// Extension methods for configuring HTTP client resilience with standard retry policies.
/// </summary>
public static class HttpClientResilienceExtensions
{
    /// <summary>
    /// Adds standard resilience handler with exponential backoff retry policy and timeout.
    /// Configures retry logic with exponential backoff and jitter for HTTP requests.
    /// </summary>
    /// <param name="httpClientBuilder">The HTTP client builder to configure.</param>
    /// <returns>The configured HTTP client builder.</returns>
    public static IHttpClientBuilder AddStandardResilienceHandler(this IHttpClientBuilder httpClientBuilder, string handlerName)
    {
        // Handlers run outermost first: retry wraps the circuit breaker, which wraps the 30-second
        // timeout, so each attempt is timed separately.
        httpClientBuilder.AddResilienceHandler(handlerName, builder =>
        {
            // Configure retry policy with exponential backoff
            _ = builder.AddRetry(new HttpRetryStrategyOptions
            {
                MaxRetryAttempts = 3,
                BackoffType = DelayBackoffType.Exponential,
                UseJitter = true,
                MaxDelay = TimeSpan.FromSeconds(30)
            });

            // Configure circuit breaker to prevent cascading failures
            _ = builder.AddCircuitBreaker(new HttpCircuitBreakerStrategyOptions
            {
                FailureRatio = 0.5, // Break when 50% of requests fail
                SamplingDuration = TimeSpan.FromSeconds(30),
                MinimumThroughput = 5, // Minimum requests before circuit can break
                BreakDuration = TimeSpan.FromSeconds(30) // How long to keep the circuit open
            });

            // Add timeout handling with 30 second timeout
            _ = builder.AddTimeout(TimeSpan.FromSeconds(30));
        });

        return httpClientBuilder;
    }
}

/*
 * Logs any exception handed to it as a single error entry with a fixed message and does not
 * rethrow it, so the caller carries on after reporting.
 */
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Services;

public class ExceptionHandlerService : IExceptionHandlerService
{
    private readonly ILogger<ExceptionHandlerService> logger;

    public ExceptionHandlerService(ILogger<ExceptionHandlerService> logger)
    {
        this.logger = logger;
    }
    public void HandleThrownException(Exception exc)
    {
        logger.LogError(exc, "An unexpected error occured. Please see exception for details. ");
    }
}

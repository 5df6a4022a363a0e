/*
 * Connects Couchbase Lite's logging to a Microsoft.Extensions.Logging ILogger. The base class is
 * given the minimum level, and each message that reaches WriteLog is forwarded with its level and
 * domain to LogCouchbaseLiteTelemetry.
 */
using Extensions.CouchbaseLite.Extensions;
using Microsoft.Extensions.Logging;

namespace Extensions.CouchbaseLite.Logging;

public class CustomCbLiteLogSink : Couchbase.Lite.Logging.BaseLogSink
{
    private readonly ILogger _logger;

    public CustomCbLiteLogSink(ILogger logger, Couchbase.Lite.Logging.LogLevel level) : base(level)
    {
        _logger = logger;
    }

    protected override void WriteLog(Couchbase.Lite.Logging.LogLevel level, Couchbase.Lite.Logging.LogDomain domain, string message)
    {
        _logger.LogCouchbaseLiteTelemetry(level, domain, message);
    }
}

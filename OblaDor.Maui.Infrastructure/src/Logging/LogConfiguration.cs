// Ignore Spelling: Maui

using Serilog.Events;

namespace OblaDor.Maui.Infrastructure.Logging;

#nullable enable
public class LogConfiguration
{
    public LogEventLevel DebugLevel { get; set; } = LogEventLevel.Warning;

    /// <summary>
    /// This list has no setter, so entries are added to it in place rather than replacing it.
    /// </summary>
    public IList<string> DebugNamespaces { get; } = new List<string>();
}

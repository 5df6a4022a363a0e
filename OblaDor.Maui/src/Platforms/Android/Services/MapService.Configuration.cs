// The indoor-map SDK this service drives exists only on the phone; this half is a plain stand-in for it that
// keeps and logs the configuration it is given, so the maps tab runs on plain net10.0.
namespace OblaDor.Maui.Platforms.Android.Services;

using Microsoft.Extensions.Logging;

public partial class MapService
{
    private readonly ILogger<MapService> _logger;

    public MapService(ILogger<MapService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// The editor token and location-simulation flag of the last configuration; null before the first.
    /// </summary>
    public (string EditorToken, bool SimulateLocation)? Configuration { get; private set; }

    public void ConfigureMaps(string editorToken, bool simulateLocation)
    {
        Configuration = (editorToken, simulateLocation);
        _logger.LogInformation("Maps configured (simulated location: {SimulateLocation})", simulateLocation);
    }

    public void ReconfigureMaps(string editorToken, bool simulateLocation)
    {
        Configuration = (editorToken, simulateLocation);
        _logger.LogInformation("Maps reconfigured (simulated location: {SimulateLocation})", simulateLocation);
    }
}

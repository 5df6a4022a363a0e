/*
 * Declares setting up maps with an editor token and a simulate-location flag, and setting them up
 * again.
 */
namespace OblaDor.Maui.Interfaces;

public interface IMapService
{
    void ConfigureMaps(string editorToken, bool simulateLocation);
    void ReconfigureMaps(string editorToken, bool simulateLocation);
}

/*
 * Names the map actions a request can ask for: show a location, directions to it, or its details.
 */
namespace OblaDor.Maui.Models;

public enum MapRequestAction
{
    ShowLocation,
    ShowDirections,
    ShowLocationDetails
}

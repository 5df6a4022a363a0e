namespace OblaDor.Maui.Models;

/// <summary>
/// Provides all map relevant exhibitor details that are used in map view sheets.
/// </summary>
public class MapExhibitorDetails
{
    /// <summary>
    /// ExhibitorId, used for display and brand navigation.
    /// </summary>
    public string Id { get; init; }

    /// <summary>
    /// ExhibitorName, used for display.
    /// </summary>
    public string Name { get; init; }

    /// <summary>
    /// ShowroomName, used for display and brand navigation.
    /// </summary>
    public string Showroom { get; init; }

    /// <summary>
    /// Building location, used for display.
    /// </summary>
    public string Building { get; init; }

    /// <summary>
    /// Floor location, used for display.
    /// </summary>
    public string Floor { get; init; }

    /// <summary>
    /// ShowroomId, used for brand navigation.
    /// </summary>
    public string RoomId { get; init; }
}

namespace OblaDor.Maui.Application.Models;

/// <summary>
/// Settings of the "Segment" section.
/// </summary>
public class SegmentOptions
{
    public string WriteKey { get; set; } = string.Empty;
}

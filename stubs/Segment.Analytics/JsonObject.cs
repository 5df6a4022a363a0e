// Stand-in for the Segment.Analytics.CSharp package (not served here); written from the app's calls
// in OblaDor.Maui.Application/src/Services/SegmentAnalyticsService.cs (new JsonObject(), Add(string, string),
// JsonSerializer.Deserialize<JsonObject>).
using System.Text.Json;

namespace Segment.Serialization;

/// <summary>
/// Event properties. A plain dictionary, so System.Text.Json reads and writes it as a JSON object
/// (values read from JSON arrive as JsonElement).
/// </summary>
public class JsonObject : Dictionary<string, object?>
{
    public JsonObject()
    {
    }

    public override string ToString() => JsonSerializer.Serialize<Dictionary<string, object?>>(this);
}

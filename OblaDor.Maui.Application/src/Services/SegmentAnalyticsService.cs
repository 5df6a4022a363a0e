using OblaDor.Maui.Application.Interfaces.Services;
using Segment.Analytics;
using Segment.Analytics.Utilities;
using System.Text.Json;

namespace OblaDor.Maui.Application.Services;

public class SegmentAnalyticsService : IAnalyticsService
{
    private readonly string _writeKey;
    private readonly Segment.Analytics.Analytics _analytics;

    public SegmentAnalyticsService(string writeKey)
    {
        _writeKey = writeKey;
        // Events are sent in batches, after 20 have queued or after a 30-second interval,
        // whichever comes first. Save forces an immediate send.
        var config = new Configuration(writeKey, flushAt: 20, flushInterval: 30);
        _analytics = new Segment.Analytics.Analytics(config);
    }

    /// <summary>
    /// Tracks an event with just a name (no additional properties).
    /// </summary>
    /// <param name="eventName">The event name.</param>
    public void TrackEvent(string eventName)
    {
        _analytics.Track(eventName);
    }

    /// <summary>
    /// Tracks an event with a DTO whose properties will be sent as event properties.
    /// The DTO is serialized to JSON and converted into the format expected by Segment.
    /// </summary>
    /// <typeparam name="T">The type of the dto object.</typeparam>
    /// <param name="eventName">The event name.</param>
    /// <param name="dto">The dto object containing event properties.</param>
    public void TrackEvent<T>(string eventName, T dto)
    {
        var eventProperties = ConvertToSegmentJson(dto);
        _analytics.Track(eventName, eventProperties);
    }

    /// <summary>
    /// Identifies a user using a dictionary of traits.
    /// </summary>
    /// <param name="userId">The unique identifier for the user.</param>
    /// <param name="traits">A dictionary containing user traits.</param>
    public void IdentifyUser(string userId,
                             Dictionary<string, object> traits)
    {
        _analytics.Identify(userId,
                            traits);
    }

    /// <summary>
    /// Identifies a user via a dynamic dictionary of traits.
    /// </summary>
    /// <param name="userId">The unique identifier for the user.</param>
    /// <param name="traits">A dictionary containing user traits.</param>
    public void IdentifyUser(string userId,
                             IDictionary<string, object> traits)
    {
        // The JSON round-trip turns every trait value into a JsonElement. Null traits identify the
        // user with an empty dictionary.
        var dict = traits != null
                       ? JsonSerializer.Deserialize<Dictionary<string, object>>(JsonSerializer.Serialize(traits))
                       : new Dictionary<string, object>();
        _analytics.Identify(userId,
                            dict);
    }

    public void TrackScreen(string screenName,
                            Dictionary<string, object> props)
    {
        var json = ConvertToSegmentJson(props);
        json.Add("screenName", screenName);
        // Round-trip ("O") format keeps the UTC offset and sub-second precision.
        json.Add("timestamp", DateTime.UtcNow.ToString("O"));

        try
        {
            _analytics.Screen(screenName, json, "");
        }
        catch
        {
            _analytics.Track("Screen Viewed", json);
        }
    }

    /// <summary>
    /// Flushes any queued events immediately.
    /// </summary>
    public void Save()
    {
        _analytics.Flush();
    }

    /// <summary>
    /// Converts a DTO of type T into a JsonObject for Segment.
    /// </summary>
    private Segment.Serialization.JsonObject ConvertToSegmentJson<T>(T dto)
    {
        // A null dto serializes to "null" and deserializes to null, so it is sent as an empty
        // object.
        var json = JsonSerializer.Serialize(dto);
        var jsonObj = JsonSerializer.Deserialize<Segment.Serialization.JsonObject>(json);
        return jsonObj ?? new Segment.Serialization.JsonObject();
    }
}

/*
 * Tracks events with or without a payload, tracks screens with parameters, identifies users with
 * traits, and exposes Save.
 */
namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IAnalyticsService
{
    void TrackEvent(string eventName);
    void TrackEvent<T>(string eventName, T dto);
    void IdentifyUser(string userId, IDictionary<string, object?> traits);
    void TrackScreen(string pageName, Dictionary<string, object> parameters);
    void Save();
}

/*
 * Reads typed app settings from the injected configuration.
 */
namespace OblaDor.Maui.Services;

using Microsoft.Extensions.Configuration;

using System.Linq;

using Interfaces;

using Models;

public class AppSettings : IAppSettings
{
    private readonly IConfiguration configuration;

    public AppSettings(IConfiguration configuration)
    {
        this.configuration = configuration;
    }

    private T GetSetting<T>(string key1, string key2)
    {
        var sectionConfig = configuration.GetSection(key1);
        return sectionConfig.GetValue<T>(key2);
    }

    public MeridianSettings GetMeridianSettings(string sitecode)
    {
        // Binds every entry under Meridian:Sites to a MeridianSettings list.
        var meridianSettings = configuration.GetSection("Meridian").GetSection("Sites").Get<List<MeridianSettings>>();
        // The site code is compared case-sensitively; the first match wins, and null comes back
        // when no site matches.
        return meridianSettings.Where(q => q.SiteCode == sitecode).FirstOrDefault();
    }

    public bool IsSimulatedLocationEnabled()
    {
        // A missing key or section reads as false, so the popup stays off unless it is configured.
        return configuration.GetSection("FeatureFlags").GetValue<bool>("EnableSimulatedLocationPopup");
    }
}

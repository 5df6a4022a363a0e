/*
 * Holds configuration section names as compile-time constants, each equal to its own identifier.
 * Lookups can then share one spelling instead of repeating string literals.
 */
namespace OblaDor.Maui.Helpers;

public static class ConfigSections
{
    public const string MobileAppId = "MobileAppId";
    public const string LogConfiguration = "LogConfiguration";
    public const string AzureB2CAuthentication = "AzureB2CAuthentication";
    public const string OneSignal = "OneSignal";
    public const string DataModelConfiguration = "DataModelConfiguration";
    public const string DataSourceConfiguration = "DataSourceConfiguration";
    public const string Raygun = "Raygun";
    public const string ApplicationInsights = "ApplicationInsights";
    public const string FeatureFlags = "FeatureFlags";
    public const string CalrorenOblaDorHttpClient = "CalrorenOblaDorHttpClient";
}

/*
 * Holds constant keys for configuration items, such as the photo CDN base URL.
 */
namespace OblaDor.Maui.Infrastructure.Data
{
    public static class DataConstants
    {
        public static class ConfigurationItemKeys
        {
            public const string PhotoCdnBaseUrl = "global::cdn::base_url";
        }
    }
}

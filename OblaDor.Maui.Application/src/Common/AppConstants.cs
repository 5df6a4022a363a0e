/*
 * Holds application-wide string constants: the local database name and configuration lookup keys.
 */
namespace OblaDor.Maui.Application.Common;

public class AppConstants
{
	public const string CouchbaseLiteDbName = "CouchbaseLiteDatabase";

	public static class ConfigurationItemKeys
	{
		public const string PhotoCdnBaseUrl = "global::cdn::base_url";
	}
}

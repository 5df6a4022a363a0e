/*
 * Settings for the product-data client: base URL and function key, empty by default.
 */
namespace OblaDor.Maui.Infrastructure.HttpClients.CalrorenOblaDorHttpClient;

public class CalrorenOblaDorHttpClientConfig
{
    public string BaseUrl { get; set; } = string.Empty;
    public string FunctionKey { get; set; } = string.Empty;
}

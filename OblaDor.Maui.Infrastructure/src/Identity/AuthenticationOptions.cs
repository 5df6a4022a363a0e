/*
 * Holds identity settings: IdentityService joins BaseAddress and a policy name into each authority
 * and requests Scopes, while MsalHttpClientInterceptor takes the handler factory and both hooks
 * when it builds MSAL's HTTP client.
 */
using System.Net.Http;

namespace OblaDor.Maui.Infrastructure.Identity;

public class AuthenticationOptions
{
    public string ClientId { get; set; } = string.Empty;
    public string Instance { get; set; } = string.Empty;
    public string BaseAddress { get; set; } = string.Empty;
    public string SignInPolicy { get; set; } = string.Empty;
    public string ActivationPolicy { get; set; } = string.Empty;
    public string RedirectUri { get; set; } = string.Empty;
    public string[] Scopes { get; set; } = Array.Empty<string>();

    /// <summary>
    /// This is called on each GetHttpClient call, so every client gets a new handler.
    /// </summary>
    public Func<HttpClientHandler> OnCreateClientHandler { get; set; } = () => new HttpClientHandler();

    // Unlikely to need a state object but we can add one in future if required
    public Func<HttpRequestMessage, Task<object?>> BeforeSendRequest { get; set; } = _ => default!;

    public Func<HttpResponseMessage, object?, Task> AfterReceiveResponse { get; set; } = (_, _) => Task.CompletedTask;
}

/*
 * A delegating handler that sits between an HttpClient and its inner handler. It passes each
 * request straight on and returns the inner handler's response, and it carries the request and
 * response hooks that MsalHttpClientInterceptor assigns.
 */
using System.Net.Http;

namespace OblaDor.Maui.Infrastructure.Identity;

public class HttpMessageInspector : DelegatingHandler
{
    /// <summary>
    /// A null inner handler is replaced by a new HttpClientHandler, so the chain never ends in
    /// null.
    /// </summary>
    public HttpMessageInspector(HttpMessageHandler innerHandler = default!)
        : base(innerHandler ?? new HttpClientHandler())
    {
        BeforeSendRequest = _ => Task.FromResult<object?>(null!);
        AfterReceiveResponse = (_, _) => Task.CompletedTask;
    }

    public Func<HttpRequestMessage, Task<object?>> BeforeSendRequest { get; set; }

    public Func<HttpResponseMessage, object?, Task> AfterReceiveResponse { get; set; }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

        return response;
    }
}

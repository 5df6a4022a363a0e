/*
 * Supplies MSAL with HttpClients built from AuthenticationOptions. Each call makes a fresh handler
 * from the options factory, wraps it in HttpMessageInspector with the options' hooks, and returns
 * a client over that chain.
 */
using Microsoft.Identity.Client;
using System.Net.Http;

namespace OblaDor.Maui.Infrastructure.Identity;

public class MsalHttpClientInterceptor : IMsalHttpClientFactory
{
    private readonly AuthenticationOptions options;
    public MsalHttpClientInterceptor(AuthenticationOptions options)
    {
        this.options = options;
    }

    public HttpClient GetHttpClient()
    {
        var handler = options.OnCreateClientHandler.Invoke();

        var inspector = new HttpMessageInspector(handler)
        {
            BeforeSendRequest = options.BeforeSendRequest,
            AfterReceiveResponse = options.AfterReceiveResponse
        };

        return new HttpClient(inspector);
    }
}

/*
 * Builds a readable label such as "Authorize user via signIn policy. " from a token request's form
 * body and URI path. BuildAuthorizationInteractionNameAsync appends the grant action and then the
 * policy into one StringBuilder, so the order of those two calls sets the wording.
 * ReadAsFormUrlEncodedString is a separate helper that puts each form parameter on its own line.
 */
using System.Net.Http;
using System.Text;

namespace OblaDor.Maui.Infrastructure.Identity;

public static class HttpRequestMessageExtensions
{
    /// <summary>
    /// For "a=1&amp;b=2" it returns "a=1\n&amp;b=2"; the ampersands stay and each one starts a new
    /// line.
    /// </summary>
    public static async Task<string> ReadAsFormUrlEncodedString(this HttpContent httpContent)
    {
        var val = await httpContent.ReadAsStringAsync().ConfigureAwait(false);
        return val.Replace("&", "\n&");
    }

    public static async Task<string> BuildAuthorizationInteractionNameAsync(
        this HttpRequestMessage request
    )
    {
        // A request without a URI cannot name its policy, so it fails before the body is read.
        var endpointAddress = request.RequestUri ??
            throw new InvalidOperationException();

        var builder = new StringBuilder();

        await AddGrantActionAsync(builder, request);

        builder.Append("via ");

        AddPolicy(builder, endpointAddress);

        return builder.ToString();
    }

    private static StringBuilder AddPolicy(StringBuilder sb, Uri uri)
    {
        var segments = uri.Segments;

        if (segments.Length < 4)
        {
            throw new InvalidOperationException(
                "Invalid path: Unexpected authority URL. ");
        }

        // Segments keep their trailing slash: for a path /a/b/policy/token they are "/", "a/",
        // "b/", "policy/", "token", so index 3 is "policy/".
        var policy = segments[3];

        // Any policy segment containing "activation", in any case, counts as activation; every
        // other segment is labelled signIn.
        if (policy.Contains("activation", StringComparison.OrdinalIgnoreCase))
        {
            return sb.Append("activation policy. ");
        }

        return sb.Append("signIn policy. ");
    }

    private static async Task<StringBuilder> AddGrantActionAsync(
            StringBuilder sb,
            HttpRequestMessage requestMessage)
    {
        var urlEncodedStringContent = await requestMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

        if (urlEncodedStringContent is null)
        {
            throw new InvalidOperationException("Missing request content. ");
        }

        var urlEncodedQueryParameters = new Dictionary<string, string>();
        var urlEncodedStringSplit = urlEncodedStringContent.Split('&');

        if (urlEncodedStringSplit.Length == 0)
        {
            throw new InvalidOperationException("Missing form content parameters. ");
        }

        foreach (var pair in urlEncodedStringSplit)
        {
            // Pairs without exactly one '=' are skipped, and a repeated key keeps its last value.
            var urlEncodedQueryParameter = pair.Split('=');
            if (urlEncodedQueryParameter.Length == 2)
            {
                var key = Uri.UnescapeDataString(urlEncodedQueryParameter[0]);
                var value = Uri.UnescapeDataString(urlEncodedQueryParameter[1]);
                urlEncodedQueryParameters[key] = value;
            }
        }

        var grantType = urlEncodedQueryParameters["grant_type"] ??
            throw new InvalidOperationException(
                "Missing parameter: 'grant type'. ");

        // Only refresh_token, in any case, reads as a refresh; every other grant type is labelled
        // "Authorize user ".
        if (grantType.Equals("refresh_token", StringComparison.OrdinalIgnoreCase))
        {
            sb.Append("Refresh user authorization ");

            return sb;
        }

        sb.Append("Authorize user ");

        return sb;
    }
}

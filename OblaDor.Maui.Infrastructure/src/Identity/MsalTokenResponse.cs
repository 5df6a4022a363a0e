/*
 * Maps the JSON body of a token response onto properties with System.Text.Json, and each
 * JsonPropertyName gives the snake_case field it reads. The four numeric fields are int, so under
 * default options a number too large for Int32, or a number written as a quoted string, fails
 * deserialization.
 */
using System.Text.Json.Serialization;

namespace OblaDor.Maui.Infrastructure.Identity;

public class MsalTokenResponse
{
    [JsonPropertyName("access_token")]
    public string AccessToken { get; set; }

    [JsonPropertyName("id_token")]
    public string IdToken { get; set; }

    [JsonPropertyName("token_type")]
    public string TokenType { get; set; }

    [JsonPropertyName("not_before")]
    public int NotBefore { get; set; }

    [JsonPropertyName("expires_in")]
    public int ExpiresIn { get; set; }

    [JsonPropertyName("expires_on")]
    public int ExpiresOn { get; set; }

    [JsonPropertyName("resource")]
    public string Resource { get; set; }

    [JsonPropertyName("client_info")]
    public string ClientInfo { get; set; }

    [JsonPropertyName("scope")]
    public string Scope { get; set; }

    [JsonPropertyName("refresh_token")]
    public string RefreshToken { get; set; }

    [JsonPropertyName("refresh_token_expires_in")]
    public int RefreshTokenExpiresIn { get; set; }
}

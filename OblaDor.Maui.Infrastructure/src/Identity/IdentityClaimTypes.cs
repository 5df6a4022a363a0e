/*
 * Claim type keys for reading identity tokens. All are standard OpenID Connect names except Type,
 * which is a custom extension attribute.
 */
namespace OblaDor.Maui.Infrastructure.Identity;

public static class IdentityClaimTypes
{
    public const string Subject = "sub";
    public const string Name = "name";
    public const string GivenName = "given_name";
    public const string FamilyName = "family_name";
    public const string Email = "email";
    public const string AuthenticationContextClass = "acr";
    public const string Type = "extension_userType";
}

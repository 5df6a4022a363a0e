namespace Extensions.CouchbaseLite.Configuration;

/// <summary>
/// Authentication types
/// </summary>
public enum AuthenticationType {
    /// <summary>
    /// No credentials are sent; LogIn then takes an empty token.
    /// </summary>
    Anonymous,
    Basic,
    OpenIdConnect
}

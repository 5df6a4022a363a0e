using System.Security.Cryptography.X509Certificates;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Interface for getting file based certificates useful for tls connections via a datasource
/// </summary>
public interface ICertificateProvider {
    /// <summary>
    /// Gets a <see cref="X509Certificate2"/>.
    /// </summary>
    /// <param name="fileName">The certificate file name</param>
    /// <returns>The collection instance</returns>
    X509Certificate2? GetCertificate(string fileName);
}

/*
 * Supplies version and platform strings for the app.
 */
namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IAppEnvironment
{
    string VersionString { get; }
    string PlatformString { get; }
}

/*
 * Gives shared code the app version and platform name from MAUI's app and device info services.
 */
namespace OblaDor.Maui.Services;

using System.Diagnostics.CodeAnalysis;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

using Application.Interfaces.Services;

/// <summary>
/// Manages platform-specific code in a .Net Maui environment
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class MauiAppEnvironment : IAppEnvironment
{
    private readonly IAppInfo _appInfo;
    private readonly IDeviceInfo _deviceInfo;

    public MauiAppEnvironment(IAppInfo appInfo, IDeviceInfo deviceInfo)
    {
        _appInfo = appInfo;
        _deviceInfo = deviceInfo;
    }

    /// <summary>
    /// Falls back to "0.0.0" when the app info reports no version.
    /// </summary>
    public string VersionString => _appInfo.VersionString ?? "0.0.0";
    public string PlatformString => _deviceInfo.Platform.ToString();
}

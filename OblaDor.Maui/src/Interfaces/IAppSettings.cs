/*
 * Declares a lookup of MeridianSettings by site code and a check for whether simulated location is
 * enabled.
 */
using OblaDor.Maui.Models;

namespace OblaDor.Maui.Interfaces;

public interface IAppSettings
{
    #region Methods

    MeridianSettings GetMeridianSettings(string sitecode);
    bool IsSimulatedLocationEnabled();

    #endregion
}

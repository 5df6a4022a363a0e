/*
 * Same two members as IConfigurationRepository: all configuration items, or one value by id that
 * may be null.
 */
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IConfigurationService
{
    IEnumerable<IConfigurationItemDataModel> GetConfigurationItems();
    string? GetConfigurationValue(string id);
}

/*
 * Reads configuration items, either all of them or one value by id, which may be null.
 */
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Application.Interfaces.Repositories;

public interface IConfigurationRepository
{
    IEnumerable<IConfigurationItemDataModel> GetConfigurationItems();
    string? GetConfigurationValue(string id);
}

/*
 * Defines read access to configuration: every item at once, or one value by id.
 */
using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

public interface IConfigurationRepository
{
    public IEnumerable<ConfigurationItemDataModel> GetConfigurationItems();
    public string? GetConfigurationValue(string id);
}

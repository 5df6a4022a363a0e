/*
 * Wraps a single configuration item read from one result row by the entity deserializer;
 * Deserialize builds a new model and throws ArgumentNullException when the results are null.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class ConfigurationItemDataModel : IConfigurationItemDataModel
{
    public ConfigurationItem? ConfigurationItem { get; set; }

    public IDataModelDeserializable Deserialize(IEnumerable<object> results, IDataEntityDeserializer dataEntityDeserializer)
    {
        ArgumentNullException.ThrowIfNull(results, nameof(results));

        return new ConfigurationItemDataModel
        {
            ConfigurationItem = dataEntityDeserializer.DeserializeDataEntity<ConfigurationItemEntity>(results)
        };
    }
}

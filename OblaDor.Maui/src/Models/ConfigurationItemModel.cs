/*
 * Copies a configuration item's id and value out of its data model into a plain model.
 */
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Models;

public class ConfigurationItemModel
{
    public string Id { get; set; }
    public string Value { get; set; }

    public ConfigurationItemModel(IConfigurationItemDataModel dataModel)
    {
        Id = dataModel.ConfigurationItem.MetaId;
        Value = dataModel.ConfigurationItem.value;
    }
}

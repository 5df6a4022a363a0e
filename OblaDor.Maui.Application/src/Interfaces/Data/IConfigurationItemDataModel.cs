/*
 * Deserializable data model wrapping a single ConfigurationItem.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IConfigurationItemDataModel : IDataModelDeserializable
{
    ConfigurationItem ConfigurationItem { get; set; }
}

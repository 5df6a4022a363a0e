/*
 * Deserializable data model wrapping a non-nullable Registration.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IProfileDataModel : IDataModelDeserializable
{
    Registration Registration { get; set; }
}

/*
 * Deserializable data model wrapping one Filter.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IFilterDataModel : IDataModelDeserializable
{
    Filter Filter { get; set; }
}

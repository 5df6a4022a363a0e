/*
 * Deserializable row pairing a Brand with an Exhibitor, both non-nullable.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IExhibitorBrandDataModel : IDataModelDeserializable
{
    Brand Brand { get; set; }
    Exhibitor Exhibitor { get; set; }
}

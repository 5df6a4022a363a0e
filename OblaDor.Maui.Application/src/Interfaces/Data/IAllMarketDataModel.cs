/*
 * Deserializable row pairing an optional Market with an optional Registration.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IAllMarketDataModel : IDataModelDeserializable
{
    Market? Market { get; set; }
    Registration? Registration { get; set; }
}

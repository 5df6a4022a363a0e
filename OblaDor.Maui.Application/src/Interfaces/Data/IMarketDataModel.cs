/*
 * Deserializable data model holding a Market that may be null.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IMarketDataModel : IDataModelDeserializable
{
    Market? Market { get; set; }
}

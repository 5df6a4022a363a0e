/*
 * Deserializable data model wrapping one MarketContentBlock.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IMarketContentBlockDataModel : IDataModelDeserializable
{
    MarketContentBlock MarketContentBlock { get; set; }
}

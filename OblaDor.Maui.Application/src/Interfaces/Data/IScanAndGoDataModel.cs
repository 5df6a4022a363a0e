/*
 * Same shape as IAllMarketDataModel: an optional Market and an optional Registration.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IScanAndGoDataModel: IDataModelDeserializable
{
    Market? Market { get; set; }
    Registration? Registration { get; set; }
}

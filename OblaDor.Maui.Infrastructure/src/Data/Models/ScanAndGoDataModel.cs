/*
 * Combines a market and a registration from one query result. Deserialize builds a new model,
 * reading both entities from the same results through the supplied deserializer.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class ScanAndGoDataModel : IScanAndGoDataModel
{
    public Market? Market { get; set; }

    public Registration? Registration { get; set; }

    public IDataModelDeserializable Deserialize(IEnumerable<object> results, IDataEntityDeserializer dataDeserializer)
    {
        // Null results throw ArgumentNullException; the deserializer argument is not checked.
        ArgumentNullException.ThrowIfNull(results);

        return new ScanAndGoDataModel
        {
            Market = dataDeserializer.DeserializeDataEntity<MarketEntity>(results),
            Registration = dataDeserializer.DeserializeDataEntity<RegistrationEntity>(results),
        };
    }
}

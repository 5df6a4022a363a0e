/*
 * Wraps one filter read from a query result. Deserialize ignores this instance and returns a new
 * model built by the supplied deserializer.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class FilterDataModel : IFilterDataModel
{
    public Filter? Filter { get; set; }

    public IDataModelDeserializable Deserialize(
        IEnumerable<object> results,
        IDataEntityDeserializer dataEntityDeserializer)
    {
        // Null results throw ArgumentNullException before the deserializer is called.
        ArgumentNullException.ThrowIfNull(results);

        return new FilterDataModel
        {
            Filter = dataEntityDeserializer.DeserializeDataEntity<FilterEntity>(results),
        };
    }
}

/*
 * A result model pairing a brand with an exhibitor. Deserialize builds a new instance from one
 * query result, asking the deserializer for each entity type from the same results.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class ExhibitorBrandDataModel : IExhibitorBrandDataModel
{
    public Brand? Brand { get; set; }

    public Exhibitor? Exhibitor { get; set; }

    public IDataModelDeserializable Deserialize(
        IEnumerable<object> results,
        IDataEntityDeserializer dataEntityDeserializer)
    {
        // Only results is null-checked; the deserializer is used as given.
        ArgumentNullException.ThrowIfNull(results);

        return new ExhibitorBrandDataModel
        {
            Brand = dataEntityDeserializer.DeserializeDataEntity<BrandEntity>(results),
            Exhibitor = dataEntityDeserializer.DeserializeDataEntity<ExhibitorEntity>(results),
        };
    }
}

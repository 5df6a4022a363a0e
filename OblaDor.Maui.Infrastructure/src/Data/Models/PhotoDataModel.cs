/*
 * Pairs a photo with its blob photo from one query result. Deserialize returns a new model, with
 * the deserializer reading each entity from the same results.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class PhotoDataModel : IPhotoDataModel
{
    public Photo? Photo { get; set; }

    public BlobPhoto? BlobPhoto { get; set; }

    public IDataModelDeserializable Deserialize(
        IEnumerable<object> results,
        IDataEntityDeserializer dataEntityDeserializer)
    {
        // Only the results argument is checked for null.
        ArgumentNullException.ThrowIfNull(results);

        return new PhotoDataModel
        {
            Photo = dataEntityDeserializer.DeserializeDataEntity<PhotoEntity>(results),
            BlobPhoto = dataEntityDeserializer.DeserializeDataEntity<BlobPhotoEntity>(results),
        };
    }
}

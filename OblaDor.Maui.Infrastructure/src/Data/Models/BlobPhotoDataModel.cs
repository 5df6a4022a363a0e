/*
 * Turns one result row, such as the purge query in PhotoRepository selects, into a photo paired
 * with its blob photo; the entity deserializer pulls each part from the same row into a new model.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Entities;

namespace OblaDor.Maui.Infrastructure.Data.Models;

public class BlobPhotoDataModel : IBlobPhotoDataModel
{
    public Photo? Photo { get; set; }
    public BlobPhoto? BlobPhoto { get; set; }

    public IDataModelDeserializable Deserialize(IEnumerable<object> results, IDataEntityDeserializer dataEntityDeserializer)
    {
        ArgumentNullException.ThrowIfNull(results, nameof(results));

        return new BlobPhotoDataModel
        {
            Photo = dataEntityDeserializer.DeserializeDataEntity<PhotoEntity>(results),
            BlobPhoto = dataEntityDeserializer.DeserializeDataEntity<BlobPhotoEntity>(results)
        };
    }
}

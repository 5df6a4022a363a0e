/*
 * Deserializes one query result row into both a photo entity and a blob photo entity, each read
 * from the same row by the supplied entity deserializer.
 */
using OblaDor.Maui.Infrastructure.Data.Entities;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Models
{
    public class BlobPhotosReadyForDeletionDataModel : IDataModelDeserializable
    {
        public PhotoEntity PhotoEntity { get; set; }
        public BlobPhotoEntity BlobPhotoEntity { get; set; }

        public IDataModelDeserializable Deserialize(Result result, IDataEntityDeserializer dataEntityDeserializer)
        {
            // A null row throws ArgumentNullException before any deserialization.
            ArgumentNullException.ThrowIfNull(result);

            // Returns a new instance and leaves the instance that Deserialize is called on
            // unchanged.
            return new BlobPhotosReadyForDeletionDataModel
            {
                PhotoEntity = dataEntityDeserializer.DeserializeDataEntity<PhotoEntity>(result),
                BlobPhotoEntity = dataEntityDeserializer.DeserializeDataEntity<BlobPhotoEntity>(result)
            };
        }
    }
}

/*
 * Converts a product between its model type and the key/value rows used by the Couchbase Lite
 * extension library. The entity inherits the product model and adds explicit metadata and audit
 * interface members that forward to same-named members. Deserialize builds a fresh instance from a
 * row, and Serialize builds a dictionary. Each handles the product keys itself and hands the audit
 * fields to shared extension helpers.
 */
using OblaDor.Maui.Core.Models;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;

namespace OblaDor.Maui.Infrastructure.Data.Entities
{
    public class ProductEntity : ProductItem, IDataEntityReadWrite
    {

        #region IMetadata

        /// <summary>
        /// Each explicit member reads and writes the identically named member, so values set
        /// through the interface land on the entity itself.
        /// </summary>
        string? IMetadata.MetaId { get => MetaId; set => MetaId = value; }
        DateTimeOffset? IMetadata.MetaExpiration { get => MetaExpiration; set => MetaExpiration = value; }
        long? IMetadata.MetaSequence { get => MetaSequence; set => MetaSequence = value; }
        bool? IMetadata.MetaIsDeleted { get => MetaIsDeleted; set => MetaIsDeleted = value; }
        string IMetadata.MetaRevisionId { get => MetaRevisionId; set => MetaRevisionId = value; }

        #endregion

        #region IAuditable

        string? IAuditable.createdBy { get => createdBy; set => createdBy = value; }
        DateTimeOffset? IAuditable.createdOn { get => createdOn; set => createdOn = value; }
        string? IAuditable.deletedBy { get => deletedBy; set => deletedBy = value; }
        DateTimeOffset? IAuditable.deletedOn { get => deletedOn; set => deletedOn = value; }
        string? IAuditable.modifiedBy { get => modifiedBy; set => modifiedBy = value; }
        DateTimeOffset? IAuditable.modifiedOn { get => modifiedOn; set => modifiedOn = value; }

        #endregion

        public IDataDeserializable? Deserialize(IEnumerable<KeyValuePair<string, object?>>? row)
        {
            // A null row yields no entity, and only marketId and profileId are read from the row
            // here.
            var entity = row != null ?
                new ProductEntity
                {
                    marketId = row.GetDataEntityInt("marketId"),
                    profileId = row.GetDataEntityString("profileId")!,
                } :
                null;

            if (entity == null)
            {
                return null;
            }

            // The helper fills the audit fields from the same row, and its result is what the
            // caller receives.
            return entity.DeserializeAuditableProperties(row);
        }

        public IDictionary<string, object?> Serialize()
        {
            // Only these two product keys are written here; the helper then adds the audit keys
            // taken from this instance.
            var properties = new Dictionary<string, object?>
            {
                { "marketId", marketId },
                { "profileId", profileId }
            };

            return properties.SerializeAuditableProperties(this);
        }
    }
}

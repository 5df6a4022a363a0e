/*
 * Abstract base for stored records. The Meta* properties hold an id, expiration, sequence number,
 * deletion flag and revision id, while createdBy/On, deletedBy/On and modifiedBy/On hold audit
 * data. Subclasses chain their copy constructors to the one here and build on its ToString.
 */
using System.Text.Json.Serialization;

namespace OblaDor.Maui.Core.Models
{
    public abstract class Entity
    {
        /// <summary>
        /// System.Text.Json skips JsonIgnore members both when writing and when reading. As a
        /// result, a deserialized entity has every Meta* property null until code sets it.
        /// </summary>
        [JsonIgnore]
        public string? MetaId { get; set; }

        [JsonIgnore]
        public DateTimeOffset? MetaExpiration { get; set; }

        [JsonIgnore]
        public long? MetaSequence { get; set; }

        [JsonIgnore]
        public bool? MetaIsDeleted { get; set; }

        [JsonIgnore]
        public string? MetaRevisionId { get; set; }

        public string? createdBy      { get; set; }
        public DateTimeOffset? createdOn { get; set; }

        public string? deletedBy     { get; set; }
        public DateTimeOffset? deletedOn { get; set; }

        public string? modifiedBy     { get; set; }
        public DateTimeOffset? modifiedOn { get; set; }

        protected Entity()
        {
        }

        // Copy constructor
        protected Entity(Entity entity)
        {
            // Subclasses call this through ": base(...)", so every Meta and audit field is copied
            // before they copy their own fields.
            MetaId          = entity.MetaId;
            MetaExpiration  = entity.MetaExpiration;
            MetaSequence    = entity.MetaSequence;
            MetaIsDeleted   = entity.MetaIsDeleted;
            MetaRevisionId  = entity.MetaRevisionId;
            createdBy       = entity.createdBy;
            createdOn       = entity.createdOn;
            deletedBy       = entity.deletedBy;
            deletedOn       = entity.deletedOn;
            modifiedBy      = entity.modifiedBy;
            modifiedOn      = entity.modifiedOn;
        }

        /// <summary>
        /// Subclasses such as ConfigurationItem, Exhibitor and Registration put this text in front
        /// of their own fields.
        /// </summary>
        public override string ToString()
        {
            return $"MetaId: {MetaId} MetaSequence: {MetaSequence} MetaExpiration:{MetaExpiration} MetaIsDeleted: {MetaIsDeleted} MetaRevisionId: {MetaRevisionId} createdBy: {createdBy} createdOn: {createdOn} deletedBy: {deletedBy} deletedOn: {deletedOn} modifiedBy: {modifiedBy} modifiedOn: {modifiedOn}";
        }
    }
}

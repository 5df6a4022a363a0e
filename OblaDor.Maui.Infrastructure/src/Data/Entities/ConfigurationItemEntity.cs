/*
 * Turns a stored row of key-value pairs into a ConfigurationItem that both the Couchbase Lite
 * extension layer and the application data layer can work with. Each of the two Deserialize
 * methods builds a fresh entity and copies the single value field from the row. It then passes the
 * entity to an audit extension step and returns that step's result. One method serves the
 * Couchbase-side interface and the other the application-side one. The explicit interface members
 * forward the metadata and audit properties of both interface families to the same inherited
 * members, so all views share one set of values.
 */
using System;
using System.Collections.Generic;
using Extensions.CouchbaseLite.Extensions;
using Extensions.CouchbaseLite.Models;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Extensions;
using IDataEntityReadOnly = Extensions.CouchbaseLite.Models.IDataEntityReadOnly;
using IDataDeserializable = Extensions.CouchbaseLite.Models.IDataDeserializable;
using IMetadata = Extensions.CouchbaseLite.Models.IMetadata;
using IAuditable = Extensions.CouchbaseLite.Models.IAuditable;

namespace OblaDor.Maui.Infrastructure.Data.Entities;

public class ConfigurationItemEntity : ConfigurationItem, IDataEntityReadOnly, Application.Interfaces.Data.IDataEntityReadOnly
{
    /// <summary>
    /// This overload is called through the Couchbase-side interface. It only reads the row and
    /// never changes the instance it is called on, because it returns a separate new entity.
    /// </summary>
    public IDataDeserializable Deserialize(IEnumerable<KeyValuePair<string,object>>? row)
    {
        if (row == null)
        {
            // The null-forgiving operator lets null escape the non-nullable return type, so
            // callers of this overload must still check for null when the row is missing.
            return null!;
        }
        var entity = new ConfigurationItemEntity()
        {
            value = row.GetDataEntityString(nameof(value))
        };
        // The cast picks the Couchbase-side interface for the follow-up audit step. Whatever that
        // step returns, not necessarily the local entity, becomes the result.
        return ((IDataEntityReadOnly)entity).DeserializeAuditableProperties(row);
    }
    /// <summary>
    /// This explicit implementation of the application-side interface is reachable only through a
    /// reference of that interface type. Its nullable return type makes the null case visible to
    /// callers.
    /// </summary>
    Application.Interfaces.Data.IDataDeserializable? Application.Interfaces.Data.IDataDeserializable.Deserialize(IEnumerable<KeyValuePair<string,object>>? row)
    {
        if (row is null) return null;
        var entity = new ConfigurationItemEntity { value = row.GetDataEntityString(nameof(value)) };
        // The field mapping is the same as in the public overload, but it finishes with the
        // application-side extension instead of DeserializeAuditableProperties. Any field added to
        // the entity must be mapped in both methods.
        return entity.DeserializeAuditableEntityProperties(row);
    }
    
    #region explicit interface implementations
    /// <summary>
    /// The Couchbase-side IMetadata and IAuditable members below pass straight through to the
    /// properties inherited from ConfigurationItem and hold no storage of their own.
    /// </summary>
    string? IMetadata.MetaId 
    { 
        get => MetaId; 
        set => MetaId = value; 
    }
    DateTimeOffset? IMetadata.MetaExpiration 
    { 
        get => MetaExpiration; 
        set => MetaExpiration = value; 
    }
    long? IMetadata.MetaSequence 
    { 
        get => MetaSequence; 
        set => MetaSequence = value; 
    }
    bool? IMetadata.MetaIsDeleted 
    { 
        get => MetaIsDeleted; 
        set => MetaIsDeleted = value; 
    }
    string? IMetadata.MetaRevisionId 
    { 
        get => MetaRevisionId; 
        set => MetaRevisionId = value; 
    }
    string? IAuditable.createdBy 
    { 
        get => this.createdBy; 
        set => this.createdBy = value; 
    }
    DateTimeOffset? IAuditable.createdOn 
    { 
        get => this.createdOn; 
        set => this.createdOn = value; 
    }
    string? IAuditable.deletedBy 
    { 
        get => this.deletedBy; 
        set => this.deletedBy = value; 
    }
    DateTimeOffset? IAuditable.deletedOn 
    { 
        get => this.deletedOn; 
        set => this.deletedOn = value; 
    }
    string? IAuditable.modifiedBy 
    { 
        get => this.modifiedBy; 
        set => this.modifiedBy = value; 
    }
    DateTimeOffset? IAuditable.modifiedOn 
    { 
        get => this.modifiedOn; 
        set => this.modifiedOn = value; 
    }

    /// <summary>
    /// These application-side members forward to the same inherited properties as the
    /// Couchbase-side ones above, so a value set through either interface reads back identically
    /// through the other.
    /// </summary>
    string? Application.Interfaces.Data.IMetadata.MetaId 
    { 
        get => MetaId; 
        set => MetaId = value; 
    }
    DateTimeOffset? Application.Interfaces.Data.IMetadata.MetaExpiration 
    { 
        get => MetaExpiration; 
        set => MetaExpiration = value; 
    }
    long? Application.Interfaces.Data.IMetadata.MetaSequence 
    { 
        get => MetaSequence; 
        set => MetaSequence = value; 
    }
    bool? Application.Interfaces.Data.IMetadata.MetaIsDeleted 
    { 
        get => MetaIsDeleted; 
        set => MetaIsDeleted = value; 
    }
    string? Application.Interfaces.Data.IMetadata.MetaRevisionId 
    { 
        get => MetaRevisionId; 
        set => MetaRevisionId = value; 
    }
    string? Application.Interfaces.Data.IAuditable.createdBy 
    { 
        get => this.createdBy; 
        set => this.createdBy = value; 
    }
    DateTimeOffset? Application.Interfaces.Data.IAuditable.createdOn 
    { 
        get => this.createdOn; 
        set => this.createdOn = value; 
    }
    string? Application.Interfaces.Data.IAuditable.deletedBy 
    { 
        get => this.deletedBy; 
        set => this.deletedBy = value; 
    }
    DateTimeOffset? Application.Interfaces.Data.IAuditable.deletedOn 
    { 
        get => this.deletedOn; 
        set => this.deletedOn = value; 
    }
    string? Application.Interfaces.Data.IAuditable.modifiedBy 
    { 
        get => this.modifiedBy; 
        set => this.modifiedBy = value; 
    }
    DateTimeOffset? Application.Interfaces.Data.IAuditable.modifiedOn 
    { 
        get => this.modifiedOn; 
        set => this.modifiedOn = value; 
    }
    #endregion
}
